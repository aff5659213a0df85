/*
 * Contract for running an async action again when it throws TException.
 */
using System;
using System.Threading.Tasks;
namespace OfficeSuite.TagManager.GarnoVia;

public interface IConstantRetryPolicy
{
    Task Retry<TException>(Func<Task> action) where TException : Exception;
}

/*
 * Adds a Task<TResult> to a spooling command task, so callers can await its typed result.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Spooling
{
    public interface ICommandTask<TResult> : ICommandTask
    {
        Task<TResult> Task { get; }
    }
}

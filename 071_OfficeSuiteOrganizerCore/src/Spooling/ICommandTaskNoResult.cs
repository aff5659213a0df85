/*
 * Adds an untyped Task to a spooling command task, so callers can await completion.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Spooling
{
    public interface ICommandTaskNoResult : ICommandTask
    {
        Task Task { get; }
    }
}

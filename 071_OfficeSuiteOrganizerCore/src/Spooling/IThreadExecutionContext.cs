/*
 * Declares a context started and stopped under cancellation tokens that runs a function and
 * returns its result as a task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Spooling
{
    public interface IThreadExecutionContext
    {
        Task StartAsync(CancellationToken cancellationToken);
        Task StopAsync(CancellationToken cancellationToken);
        Task<TResult> Run<TResult>(Func<TResult> function);
    }
}

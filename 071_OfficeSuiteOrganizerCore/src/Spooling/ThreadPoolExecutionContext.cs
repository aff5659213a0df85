/*
 * Runs the spool's loop as a long-running Task, which hints the scheduler to give it a dedicated
 * thread instead of a pool thread; starting and stopping need no work.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Spooling
{
    public class ThreadPoolExecutionContext : IThreadExecutionContext
    {
        public Task StartAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public Task<TResult> Run<TResult>(Func<TResult> function)
        {
            return Task.Factory.StartNew(function, TaskCreationOptions.LongRunning);
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}

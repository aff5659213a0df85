/*
 * Adapts a SpoolerContextThread to IThreadExecutionContext. Start and stop are forwarded to the
 * thread, and work is submitted through the thread's task factory.
 */
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Spooling
{
    public class DispatcherThreadExecutionContext : IThreadExecutionContext
    {
        private readonly SpoolerContextThread spoolerContextThread;

        public DispatcherThreadExecutionContext(SpoolerContextThread spoolerContextThread)
        {
            this.spoolerContextThread = spoolerContextThread;
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            return spoolerContextThread.StartAsync();
        }

        public Task<TResult> Run<TResult>(Func<TResult> function)
        {
            // Returns the Task created by the thread's TaskFactory, so the caller awaits the
            // function's result instead of running it inline.
            return this.spoolerContextThread.TaskFactory.StartNew(function);
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return spoolerContextThread.StopAsync();
        }
    }
}

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Synchronizer.Core.Threading
{
    /// <summary>
    /// Runs work on the synchronization thread, after what is already queued there.
    /// </summary>
    public class SyncTaskRunner
    {
        private readonly SingleThreadTaskScheduler scheduler;

        public SyncTaskRunner(SingleThreadTaskScheduler scheduler)
        {
            this.scheduler = scheduler;
        }

        public Task Post(Action action)
        {
            return Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, this.scheduler);
        }
    }
}

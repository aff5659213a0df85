/*
 * Implements the polling service without a timer: start and stop do nothing, and a synchronization
 * runs only when PollImmediatelyAsync is called, passing the caller's token straight to the
 * synchronizator.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Services
{
    public class NullPollingService : IPollingService, IDisposable
    {
        private readonly ISynchronizator synchronizator;

        public NullPollingService(ISynchronizator synchronizator)
        {
            this.synchronizator = synchronizator;
        }

        public Task PollImmediatelyAsync(CancellationToken cancellationToken)
        {
            return synchronizator.SynchronizeAsync(cancellationToken);
        }

        public void Dispose()
        {
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}

/*
 * Declares a disposable poller that is started and stopped asynchronously and can be asked to poll
 * at once, with every call cancellable.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Services
{
    public interface IPollingService : IDisposable
    {
        Task PollImmediatelyAsync(CancellationToken cancellationToken);
        Task StartAsync(CancellationToken cancellationToken);
        Task StopAsync(CancellationToken cancellationToken);
    }
}

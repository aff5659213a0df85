/*
 * Declares a client-to-server sync pass that takes cancellation and shutdown tokens.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Services
{
    public interface IClientToServerSynchronizer
    {
        Task Synchronize(CancellationToken cancellationToken, CancellationToken shutdownToken);
    }
}

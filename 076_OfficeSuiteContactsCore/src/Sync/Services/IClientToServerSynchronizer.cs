/*
 * Runs client-to-server sync with a graceful cancellation token and a separate shutdown token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Core.Sync.Services;

public interface IClientToServerSynchronizer
{
    Task Synchronize(CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken);
}

/*
 * Contract for synchronizing the content of one folder. The folder type must expose both a remote
 * id and a remote version id.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Exchange.Synchronization;

public interface IExchangeFolderContentSynchronizer<TFolder>
    where TFolder : IHasRemoteId, IHasRemoteVersionId
{
    /// <summary>
    /// Takes a caller-chosen parallelism level and two separate tokens, one for graceful
    /// cancellation and one for shutdown.
    /// </summary>
    Task SynchronizeAsync(TFolder folder, int levelOfParallelization, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken);
}

/*
 * Declares an async sync of an updated dataset by component and folder id, with separate
 * cancellation and shutdown tokens.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events
{
    public interface IUpdatedDatasetSynchronizer
    {
        Task Synchronize(string componentId, ulong folderId, CancellationToken cancellationToken, CancellationToken shutdownToken);
    }
}

/*
 * Syncs one dataset addressed by its remote, component and folder ids for a given sync flag,
 * taking cancellation and shutdown tokens.
 */
using OfficeSuite.Organizer.Common.Enums;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events
{
    public interface IDatasetSynchronizer
    {
        Task Synchronize(string remoteId, string componentId, ulong folderId, SyncFlag syncFlag, CancellationToken cancellationToken, CancellationToken shutdownToken);
    }
}

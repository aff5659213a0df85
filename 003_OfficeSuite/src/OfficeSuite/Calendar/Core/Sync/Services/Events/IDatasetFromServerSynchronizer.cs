/*
 * Declares a cancellable async from-server sync of one dataset under a strategy, with a
 * remove-new-flag switch, returning a SyncOperationState.
 */
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Calendar.Storage.Data;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events
{
    public interface IDatasetFromServerSynchronizer
    {
        Task<SyncOperationState> Synchronize(EventDataset dataset, SyncFromServerStrategy strategy, bool removeNewFlag, CancellationToken cancellationToken);
    }
}

/*
 * Declares a cancellable async push of an event dataset to the server, taking a fault strategy and
 * an operation type and returning a SyncDatasetToServerResult.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Enums;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events
{
    public interface IDatasetToServerSynchronizer
    {
        Task<SyncDatasetToServerResult> Synchronize(OfficeSuite.Calendar.Storage.Data.EventDataset dataset, SyncToServerFaultStrategy faultStrategy, SyncToServerOperationType operationType, CancellationToken cancellationToken);
    }
}

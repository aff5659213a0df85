/*
 * Declares a cancellable async protocol-level push of an event dataset to the server for a given
 * folder and operation type, returning a SyncDatasetToServerResult.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Core.Sync.Enums;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Events
{
    public interface IDatasetToServerProtocolSynchronizer
    {
        Task<SyncDatasetToServerResult> Synchronize(Folder folder, EventDataset dataset, SyncToServerOperationType operationType, CancellationToken cancellationToken);
    }
}

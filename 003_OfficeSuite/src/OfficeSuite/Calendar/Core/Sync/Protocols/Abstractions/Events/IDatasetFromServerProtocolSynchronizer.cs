/*
 * Declares a cancellable async protocol-level sync of an event dataset from the server, returning
 * a SyncOperationResult that wraps a dataset.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Core.Sync.Data;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Events
{
    public interface IDatasetFromServerProtocolSynchronizer
    {
        Task<SyncOperationResult<EventDataset>> Synchronize(EventDataset dataset, CancellationToken cancellationToken);
    }
}

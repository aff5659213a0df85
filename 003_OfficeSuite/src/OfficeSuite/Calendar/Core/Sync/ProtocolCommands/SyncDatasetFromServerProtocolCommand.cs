/*
 * Carries the local event dataset to refresh from the server; the CalDav from-server handler
 * consumes it and returns a SyncOperationResult wrapping the downloaded EventDataset.
 */
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Calendar.Storage.Data;

namespace OfficeSuite.Calendar.Core.Sync.ProtocolCommands
{
    internal class SyncDatasetFromServerProtocolCommand : ICommand<SyncOperationResult<EventDataset>>
    {
        public SyncDatasetFromServerProtocolCommand(EventDataset dataset)
        {
            this.Dataset = dataset;
        }

        public EventDataset Dataset { get; }
    }
}

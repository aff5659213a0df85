/*
 * Carries an event dataset and the kind of server change to make with it; the CalDav to-server
 * handler reads both, sending a PUT for Create or Update and a DELETE for Delete.
 */
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Enums;

namespace OfficeSuite.Calendar.Core.Sync.ProtocolCommands
{
    internal class SyncDatasetToServerProtocolCommand : ICommand<SyncOperationState>
    {
        public SyncDatasetToServerProtocolCommand(EventDataset dataset, SyncToServerOperationType operationType)
        {
            this.Dataset = dataset;
            this.OperationType = operationType;
        }

        public EventDataset Dataset { get; }

        public SyncToServerOperationType OperationType { get; }
    }
}

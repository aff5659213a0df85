/*
 * Carries an EventDataset, a fault strategy and an operation type; as an
 * ICommand<SyncOperationState>, posting it yields a SyncOperationState.
 */
namespace OfficeSuite.Calendar.Core.Sync.Commands.Events
{
	using OfficeSuite.Calendar.Storage.Data;
	using OfficeSuite.Organizer.Core.Sync.Commands;
	using OfficeSuite.Organizer.Core.Sync.Enums;

	internal class SyncDatasetToServerCommand : ICommand<SyncOperationState>
	{
		public SyncDatasetToServerCommand(EventDataset dataset, SyncToServerFaultStrategy faultStrategy, SyncToServerOperationType operationType)
		{
			this.Dataset = dataset;
			this.FaultStrategy = faultStrategy;
			this.OperationType = operationType;
		}

		/// <summary>
		/// Only Dataset has a setter; FaultStrategy and OperationType keep the constructor's
		/// values.
		/// </summary>
		public EventDataset Dataset { get; set; }
		public SyncToServerFaultStrategy FaultStrategy { get; }
		public SyncToServerOperationType OperationType { get; }
	}
}

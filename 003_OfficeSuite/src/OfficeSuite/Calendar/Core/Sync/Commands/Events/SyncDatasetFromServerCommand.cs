/*
 * Carries an EventDataset and a SyncFromServerStrategy; as an ICommand<SyncOperationState>,
 * posting it yields a SyncOperationState, and both properties can be reassigned after
 * construction.
 */
namespace OfficeSuite.Calendar.Core.Sync.Commands.Events
{
	using OfficeSuite.Calendar.Storage.Data;
	using OfficeSuite.Organizer.Core.Sync.Commands;
	using OfficeSuite.Organizer.Core.Sync.Enums;

	internal class SyncDatasetFromServerCommand : ICommand<SyncOperationState>
	{
		public SyncDatasetFromServerCommand(EventDataset dataset, SyncFromServerStrategy strategy)
		{
			this.Dataset = dataset;
			this.Strategy = strategy;
		}

		public EventDataset Dataset { get; set; }
		public SyncFromServerStrategy Strategy { get; set; }
	}
}

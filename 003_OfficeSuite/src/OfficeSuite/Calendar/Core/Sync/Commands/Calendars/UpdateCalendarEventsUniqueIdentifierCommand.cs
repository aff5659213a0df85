/*
 * ICommand holding a storage Folder entity and a sync-flag boolean; both are read-only after
 * construction, and a null folder is not rejected.
 */
namespace OfficeSuite.Calendar.Core.Sync.Commands.Calendars
{
	using OfficeSuite.Calendar.Storage.Entities;
	using OfficeSuite.Organizer.Core.Sync.Commands;

	internal class UpdateCalendarEventsUniqueIdentifierCommand : ICommand
	{
		public UpdateCalendarEventsUniqueIdentifierCommand(Folder folder, bool setSyncFlag)
		{
			this.Folder = folder;
			this.SetSyncFlag = setSyncFlag;
		}

		public Folder Folder { get; }
		public bool SetSyncFlag { get; }
	}
}

/*
 * Immutable request object for a dispatcher's PostAsync; the constructor stores the folder id and
 * both flags as given, without checking any of them.
 */
namespace OfficeSuite.Calendar.Core.Sync.Commands.Calendars
{
	using OfficeSuite.Organizer.Core.Sync.Commands;

	internal class CreateCalendarCommand : ICommand
	{
		public CreateCalendarCommand(
			int folderId,
			bool setSyncFlag,
			bool deleteEventsOnFailure
		)
		{
			this.FolderId = folderId;
			this.SetSyncFlag = setSyncFlag;
			this.DeleteEventsOnFailure = deleteEventsOnFailure;
		}

		public int FolderId { get; }
		public bool SetSyncFlag { get; }
		public bool DeleteEventsOnFailure { get; }
	}
}

/*
 * Immutable ICommand pairing a calendar id with a FolderFlags value; the constructor stores both
 * exactly as passed and does not check the flags.
 */
namespace OfficeSuite.Calendar.Core.Sync.Commands.Calendars
{
	using OfficeSuite.Organizer.Common.Enums;
	using OfficeSuite.Organizer.Core.Sync.Commands;

	internal class SyncCalendarCommand : ICommand
	{
		public SyncCalendarCommand(int calendarId, FolderFlags folderFlags)
		{
			this.CalendarId = calendarId;
			this.FolderFlags = folderFlags;
		}

		public int CalendarId { get; }
		public FolderFlags FolderFlags { get; }
	}
}

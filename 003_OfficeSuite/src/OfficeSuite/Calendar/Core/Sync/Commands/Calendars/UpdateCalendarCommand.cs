/*
 * Immutable ICommand carrying one folder id, stored as given with no range check.
 */
namespace OfficeSuite.Calendar.Core.Sync.Commands.Calendars
{
	using OfficeSuite.Organizer.Core.Sync.Commands;

	internal class UpdateCalendarCommand : ICommand
	{
		public UpdateCalendarCommand(int folderId)
		{
			this.FolderId = folderId;
		}

		public int FolderId { get; }
	}
}

/*
 * Immutable ICommand holding only a folder id; any int value, including zero or a negative number,
 * is accepted and stored.
 */
namespace OfficeSuite.Calendar.Core.Sync.Commands.Calendars
{
	using OfficeSuite.Organizer.Core.Sync.Commands;

	internal class DeleteCalendarCommand : ICommand
	{
		public DeleteCalendarCommand(int folderId)
		{
			this.FolderId = folderId;
		}

		public int FolderId { get; }
	}
}

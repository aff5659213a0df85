/*
 * Immutable ICommand carrying one calendar's folder id, which the constructor stores without
 * checking.
 */
namespace OfficeSuite.Calendar.Core.Sync.Commands.ServerToClient
{
	using OfficeSuite.Organizer.Core.Sync.Commands;

	internal class SyncCalendarServerToClientCommand : ICommand
	{
		public SyncCalendarServerToClientCommand(int folderId)
		{
			this.FolderId = folderId;
		}

		public int FolderId { get; }
	}
}

/*
 * Empty ICommand, so posting its type is the whole request, with no data.
 */
namespace OfficeSuite.Calendar.Core.Sync.Commands.ServerToClient
{
	using OfficeSuite.Organizer.Core.Sync.Commands;

	internal class SyncAllCalendarsServerToClientCommand : ICommand
	{
	}
}

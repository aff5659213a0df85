/*
 * Empty ICommand, so its type alone is the request and it carries no data.
 */
namespace OfficeSuite.Calendar.Core.Sync.Commands.Calendars
{
	using OfficeSuite.Organizer.Core.Sync.Commands;

	internal class MigrateLocalAccountCalendarsCommand : ICommand
	{
	}
}

/*
 * Declares an internal class that has no members and no behavior.
 */
namespace OfficeSuite.Organizer.Core.Sync.Dispatching;

internal class CommandScheduler
{

}

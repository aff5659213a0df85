/*
 * Declares an ICommand type with no members of its own.
 */
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Calendar.Core.Sync.Commands
{
    class MigrateLocalAccountCommand : ICommand
    {
    }
}

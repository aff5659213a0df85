/*
 * Declares a migration step that runs against a given calendar account database context.
 */
using OfficeSuite.Calendar.Storage.Persistance;

namespace OfficeSuite.Calendar.Storage.MigrationActions
{
    public interface IMigrateToNewRepositoryMigrationAction
    {
        void Execute(ICalendarAccountDbContext contactsAccountDbContext);
    }
}

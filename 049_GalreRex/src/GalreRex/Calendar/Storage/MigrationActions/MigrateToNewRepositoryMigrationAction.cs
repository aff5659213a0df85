/*
 * Runs the migration script stored in the resources with SQLite foreign-key enforcement switched
 * off, then switches it back on through the context's ExecuteSqlWithPragma.
 */
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Calendar.Storage.Utils;

namespace OfficeSuite.Calendar.Storage.MigrationActions
{
    internal class MigrateToNewRepositoryMigrationAction : IMigrateToNewRepositoryMigrationAction
    {
        public void Execute(ICalendarAccountDbContext calendarAccountDbContext)
        {
            calendarAccountDbContext.ExecuteSqlWithPragma(
                "PRAGMA foreign_keys=OFF;",
                Properties.Resources.MigrateToNewRepositoryMigrationAction,
                "PRAGMA foreign_keys=ON;"
            );
        }
    }
}

/*
 * Runs the calendar storage's IMigrateToNewRepositoryMigrationAction against the calendar account
 * database context while a PerformanceMonitor, given the logger, spans the call. CanExecute passes
 * only for a successful CalendarAccountStore migration from a version between 1 and 23 to 24 or
 * later.
 */
using OfficeSuite.Calendar.Storage.MigrationActions;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Shell.MigrationActions
{
    internal class CalendarNewRepositoryMigrationActionHandler : IAccountStoreMigrationActionHandler
    {
        private readonly ICalendarAccountDbContext calendarAccountDbContext;
        private readonly IMigrateToNewRepositoryMigrationAction migrateToNewRepositoryMigrationAction;
        private readonly ILogger logger;

        public CalendarNewRepositoryMigrationActionHandler(ICalendarAccountDbContext contactsAccountDbContext
            ,IMigrateToNewRepositoryMigrationAction migrateToNewRepositoryMigrationAction
            ,ILogger logger)
        {
            this.calendarAccountDbContext = contactsAccountDbContext;
            this.migrateToNewRepositoryMigrationAction = migrateToNewRepositoryMigrationAction;
            this.logger = logger;
        }

        public bool CanExecute(MigrationResult migrationResult)
        {
            // For example, 23 → 24 and 10 → 30 run, while 0 → 24 and 24 → 25 do not.
            return migrationResult.IsSuccessful
                   && migrationResult.DatabaseType == DbContextType.CalendarAccountStore
                   && migrationResult.OldVersion > 0
                   && migrationResult.OldVersion < 24
                   && migrationResult.NewVersion >= 24;
        }

        public void Execute(MigrationResult migrationResult)
        {
            // The using declaration disposes the monitor when Execute exits, whether normally or
            // by an exception from the delegated action.
            using var monitor = new PerformanceMonitor(this.logger, "Calendar newRepository migration action");
            this.migrateToNewRepositoryMigrationAction.Execute(this.calendarAccountDbContext);
        }
    }
}

/*
 * Runs the contacts storage's IMigrateToNewRepositoryMigrationAction against the contacts account
 * database context while a PerformanceMonitor, given the logger, spans the call. CanExecute passes
 * only for a successful ContactsAccountStore migration from a version between 1 and 17 to 18 or
 * later.
 */
using OfficeSuite.Contacts.Storage.MigrationActions;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Shell.MigrationActions
{
    internal class ContactsNewRepositoryMigrationActionHandler : IAccountStoreMigrationActionHandler
    {
        private readonly IContactsAccountDbContext contactsAccountDbContext;
        private readonly IMigrateToNewRepositoryMigrationAction migrateToNewRepositoryMigrationAction;
        private readonly ILogger logger;

        public ContactsNewRepositoryMigrationActionHandler(IContactsAccountDbContext contactsAccountDbContext
            ,IMigrateToNewRepositoryMigrationAction migrateToNewRepositoryMigrationAction
            ,ILogger logger)
        {
            this.contactsAccountDbContext = contactsAccountDbContext;
            this.migrateToNewRepositoryMigrationAction = migrateToNewRepositoryMigrationAction;
            this.logger = logger;
        }

        public bool CanExecute(MigrationResult migrationResult)
        {
            // For example, 17 → 18 and 5 → 20 run, while 0 → 18 and 18 → 19 do not.
            return migrationResult.IsSuccessful
                   && migrationResult.DatabaseType == DbContextType.ContactsAccountStore
                   && migrationResult.OldVersion > 0
                   && migrationResult.OldVersion < 18
                   && migrationResult.NewVersion >= 18;
        }

        public void Execute(MigrationResult migrationResult)
        {
            // The using declaration disposes the monitor when Execute exits, whether normally or
            // by an exception from the delegated action.
            using var monitor = new PerformanceMonitor(this.logger, "Contact newRepository migration action");
            this.migrateToNewRepositoryMigrationAction.Execute(this.contactsAccountDbContext);
        }
    }
}

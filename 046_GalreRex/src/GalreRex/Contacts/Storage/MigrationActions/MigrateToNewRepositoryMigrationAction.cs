/*
 * Runs the embedded migration script through the account database context, with SQLite foreign-key
 * enforcement switched off before the script and back on afterwards.
 */
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Contacts.Storage.Properties;

namespace OfficeSuite.Contacts.Storage.MigrationActions
{
    internal class MigrateToNewRepositoryMigrationAction : IMigrateToNewRepositoryMigrationAction
    {
        public void Execute(IContactsAccountDbContext contactsAccountDbContext)
        {
            contactsAccountDbContext.ExecuteSqlWithPragma("PRAGMA foreign_keys=OFF;", Resources.MigrateToNewRepositoryMigrationAction, "PRAGMA foreign_keys=ON;");
        }
    }
}

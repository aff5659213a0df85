/*
 * One migration step, run by calling Execute with the contacts account data context it works on.
 */
using OfficeSuite.Contacts.Storage.Persistence;

namespace OfficeSuite.Contacts.Storage.MigrationActions
{
    public interface IMigrateToNewRepositoryMigrationAction
    {
        void Execute(IContactsAccountDbContext contactsAccountDbContext);
    }
}

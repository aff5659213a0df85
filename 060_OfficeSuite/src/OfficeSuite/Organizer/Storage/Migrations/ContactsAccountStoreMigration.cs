/*
 * Migration step for the ContactsAccountStore context; it passes versions, schema and script names
 * to Migration and sets the context tag.
 */
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Storage.Migrations
{
    internal class ContactsAccountStoreMigration : Migration
    {
        public ContactsAccountStoreMigration(int sourceVersion, int targetVersion, string schema, string[] fileNames = null)
            : base(sourceVersion, targetVersion, schema, fileNames)
        {
            this.contextType = DbContextType.ContactsAccountStore;
        }
    }
}

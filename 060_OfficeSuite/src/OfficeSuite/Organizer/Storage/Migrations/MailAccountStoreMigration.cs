/*
 * Migration step for the MailAccountStore context; it passes versions, schema and script names to
 * Migration and sets the context tag.
 */
using OfficeSuite.Organizer.Storage.Enums;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Storage.Migrations
{
    internal class MailAccountStoreMigration : Migration
    {
        public MailAccountStoreMigration(int sourceVersion, int targetVersion, string schema, IEnumerable<string> fileNames = null)
            : base(sourceVersion, targetVersion, schema, fileNames)
        {
            this.contextType = DbContextType.MailAccountStore;
        }
    }
}

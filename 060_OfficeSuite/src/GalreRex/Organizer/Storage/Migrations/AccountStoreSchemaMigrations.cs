/*
 * Tags migration definitions with the store they apply to, so version lookups can filter by
 * context type as well as by schema.
 */
using System.Collections.Generic;

using GalreRex.Organizer.Storage.Enums;

namespace GalreRex.Organizer.Storage.Migrations
{
    class AccountStoreMigration : Migration
    {
        /// <summary>
        /// File names are optional here and default to null, whereas the index store migration
        /// requires an array.
        /// </summary>
        public AccountStoreMigration(int sourceVersion, int targetVersion, string schema, IEnumerable<string> fileNames = null) : base(sourceVersion, targetVersion, schema, fileNames)
        {
            contextType = DbContextType.MailAccountStore;
        }
    }

    class AccountIndexStoreMigration : Migration
    {
        public AccountIndexStoreMigration(int sourceVersion, int targetVersion, string schema, string[] fileNames) : base(sourceVersion, targetVersion, schema, fileNames)
        {
            contextType = DbContextType.MailAccountIndexStore;
        }
    }
}

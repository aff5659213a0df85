/*
 * Migration step for the application-wide store; it passes versions, schema and script names to
 * Migration and sets the ApplicationStore context tag.
 */
using OfficeSuite.Organizer.Storage.Enums;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Storage.Migrations
{
    internal class ApplicationStoreMigration : Migration
    {
        public ApplicationStoreMigration(int sourceVersion, int targetVersion, string schema, IEnumerable<string> fileNames = null)
            : base(sourceVersion, targetVersion, schema, fileNames)
        {
            this.contextType = DbContextType.ApplicationStore;
        }
    }
}

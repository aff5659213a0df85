/*
 * Migration step for the CalendarAccountIndexStore context; it passes versions, schema and script
 * names to Migration and sets the context tag.
 */
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Storage.Migrations
{
    internal class CalendarAccountIndexStoreMigration : Migration
    {
        public CalendarAccountIndexStoreMigration(int sourceVersion, int targetVersion, string schema, string[] fileNames = null)
            : base(sourceVersion, targetVersion, schema, fileNames)
        {
            this.contextType = DbContextType.CalendarAccountIndexStore;
        }
    }
}

/*
 * Runs migrations up to the latest version and returns the migration results as a sequence.
 */
using System.Collections.Generic;
namespace OfficeSuite.Organizer.Storage.Migrations
{
    public interface IMigrationService
    {
        IEnumerable<MigrationResult> MigrateToLatest();
    }
}

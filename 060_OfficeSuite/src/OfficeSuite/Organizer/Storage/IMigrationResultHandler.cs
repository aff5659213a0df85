/*
 * Processes a whole batch of migration results in one call.
 */
using System.Collections.Generic;
namespace OfficeSuite.Organizer.Storage
{
    public interface IMigrationResultHandler
    {
        void Execute(IEnumerable<MigrationResult> migrationResults);        
    }
}

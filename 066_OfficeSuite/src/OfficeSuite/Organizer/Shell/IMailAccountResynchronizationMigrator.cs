/*
 * Contract that decides from a set of migration results whether mail accounts need
 * resynchronizing.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Storage;

namespace OfficeSuite.Organizer.Shell;

interface IMailAccountResynchronizationMigrator
{
    bool NeedsResynchronization(IEnumerable<MigrationResult> migrationResults);
}

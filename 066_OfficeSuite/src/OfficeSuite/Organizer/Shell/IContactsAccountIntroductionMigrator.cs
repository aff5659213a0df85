/*
 * Contract that decides from a set of migration results whether contacts accounts need rebuilding.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Storage;

namespace OfficeSuite.Organizer.Shell;

public interface IContactsAccountIntroductionMigrator
{
    bool NeedsAccountRebuild(IEnumerable<MigrationResult> migrationResults);
}

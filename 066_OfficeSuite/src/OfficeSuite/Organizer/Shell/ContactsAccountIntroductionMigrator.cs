/*
 * Decides whether accounts must be rebuilt after a contacts database upgrade crosses the
 * configured InitialContactsMigration version.
 */
namespace OfficeSuite.Organizer.Shell
{
    using OfficeSuite.Organizer.Configuration;
    using OfficeSuite.Organizer.Storage.Enums;
    using OfficeSuite.Organizer.Storage;
    using System.Collections.Generic;
    using System.Linq;

    internal class ContactsAccountIntroductionMigrator : IContactsAccountIntroductionMigrator
    {
        private readonly IGlobalSettings settings;

        public ContactsAccountIntroductionMigrator(IGlobalSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// True when any successful contacts result started from an existing database (old version
        /// above zero) below the threshold and ended at or above it. With a threshold of 5: 3 to 7
        /// gives true, 0 to 7 gives false because the database is new, and 3 to 4 gives false.
        /// </summary>
        public bool NeedsAccountRebuild(IEnumerable<MigrationResult> migrationResults)
        {
            return migrationResults.Any(migrationResult =>
                migrationResult.IsSuccessful &&
                migrationResult.DatabaseType == DbContextType.Contacts &&
                migrationResult.OldVersion > 0 &&
                migrationResult.OldVersion < settings.InitialContactsMigration &&
                !(migrationResult.NewVersion < settings.InitialContactsMigration));
        }
    }
}

/*
 * Decides from migration results whether mail accounts need resynchronizing: this holds when the
 * mail store was just created while the contacts database already existed or was not migrated in
 * this run.
 */
namespace OfficeSuite.Organizer.Shell
{
    using OfficeSuite.Organizer.Storage.Enums;
    using OfficeSuite.Organizer.Storage;
    using System.Collections.Generic;
    using System.Linq;

    internal class MailAccountResynchronizationMigrator : IMailAccountResynchronizationMigrator
    {
        /// <summary>
        /// Null input, or no successful mail store result, gives false; failed results are ignored
        /// throughout.
        /// </summary>
        public bool NeedsResynchronization(IEnumerable<MigrationResult> migrationResults)
        {
            var needsResynchronization = false;

            if (migrationResults != null)
            {
                var successfulMigrationResults = migrationResults.Where(x => x.IsSuccessful).ToList();
                var contactsMigrationResults = successfulMigrationResults.Where(m => m.DatabaseType == DbContextType.Contacts).ToList();
                var mailMigrationResults = successfulMigrationResults.Where(m => m.DatabaseType == DbContextType.MailAccountStore).ToList();

                if (mailMigrationResults.Any())
                {
                    // The lowest old version among successful mail results; 0 means the mail store
                    // was created in this run.
                    var isFreshlyCreatedMailDatabase = mailMigrationResults.Select(x => x.OldVersion).Min() == 0;

                    if (isFreshlyCreatedMailDatabase)
                    {
                        if (contactsMigrationResults.Any())
                        {
                            // Example: mail from 0 and contacts from 3 gives true; mail and
                            // contacts both from 0 means both are new, so false.
                            needsResynchronization = contactsMigrationResults.Select(x => x.OldVersion).Min() > 0;
                        }
                        else
                        {
                            needsResynchronization = true;
                        }
                    }
                }
            }

            return needsResynchronization;
        }
    }
}

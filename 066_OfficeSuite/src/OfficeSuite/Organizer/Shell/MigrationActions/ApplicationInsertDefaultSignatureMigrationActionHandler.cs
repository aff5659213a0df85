/*
 * Adds a new system-default signature row to the application store when a migration crosses
 * settings.ManageSignaturesInitialMigration. CanExecute checks for success, the ApplicationStore
 * type, OldVersion below the threshold and NewVersion at or above it. Unlike the version-9 link
 * handler, it has no OldVersion > 0 check, so a migration starting at version 0 also qualifies.
 * Execute builds a Signature with a fixed name, the SystemDefault flag and fixed HTML, and inserts
 * it.
 */
using System;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Shell.MigrationActions
{
    // Class handles insterting default signature migration
    // This was first introduced in 5.2, where signatures were also introduced, and they works somewhat differently than in 5.3
    internal class ApplicationInsertDefaultSignatureMigrationActionHandler : IApplicationStoreMigrationActionHandler
    {
        private readonly IAppStoreDbContext storageContext;
        private readonly IGlobalSettings settings;
        /// <summary>
        /// The text matches what ApplicationUpdateDefaultSignatureMigrationActionHandler writes at
        /// version 20, so both paths leave the default signature with identical content.
        /// </summary>
        private readonly string defaultSignatureText = "<div>Sent with <a href='https://www.mail-app.example/office?referrer=mail&utm_source=branded-mail&utm_medium=oswin-mail&utm_campaign=external-traffic-oswin-branded-mail-link&utm_content=email-w-oswin-link' style='text-decoration:none; color:#2562AB;'>ElranexMail</a> for Windows PC</div>";

        public ApplicationInsertDefaultSignatureMigrationActionHandler(
            IAppStoreDbContext storageContext,
            IGlobalSettings settings
        )
        {
            this.storageContext = storageContext;
            this.settings = settings;
        }

        public bool CanExecute(MigrationResult migrationResult)
        {
            var result = false;
            // If the threshold were 7, then 0 → 7 and 6 → 9 insert, while 7 → 9 does not.
            if (migrationResult.IsSuccessful
                && migrationResult.DatabaseType == DbContextType.ApplicationStore
                && migrationResult.OldVersion < settings.ManageSignaturesInitialMigration
                && migrationResult.NewVersion >= settings.ManageSignaturesInitialMigration)
            {
                result = true;
            }

            return result;
        }

        public void Execute(MigrationResult migrationResult)
        {
            var signature = new Signature
            {
                Name = "ElranexMail Signature",
                Type = SignatureFlags.SystemDefault,
                Content = this.defaultSignatureText
            };

            // Execute inserts without first looking up an existing SystemDefault signature.
            storageContext.Signatures.Insert(new[] { signature });
        }
    }
}

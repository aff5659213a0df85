using System;
using System.Linq;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Shell.MigrationActions
{
    // Handles updating the default signature
    // In 5.2, the default signature was introduced, but it has slight differences
    // This class is used to update the "old" signature to the correct one
    // The only thing changed is link styling
    internal class ApplicationUpdateDefaultSignatureMigrationActionHandler : IApplicationStoreMigrationActionHandler
    {
        private readonly IAppStoreDbContext storageContext;
        private readonly IGlobalSettings settings;
        private readonly string defaultSignatureText = "<div>Sent with <a href='https://www.mail-app.example/office?referrer=mail&utm_source=branded-mail&utm_medium=oswin-mail&utm_campaign=external-traffic-oswin-branded-mail-link&utm_content=email-w-oswin-link' style='text-decoration:none; color:#2562AB;'>ElranexMail</a> for Windows PC</div>";

        public ApplicationUpdateDefaultSignatureMigrationActionHandler(
            IAppStoreDbContext storageContext,
            IGlobalSettings settings
        )
        {
            this.storageContext = storageContext;
            this.settings = settings;
        }
        /// <summary>
        /// Fires for any store crossing version 20, including fresh ones, so a signature inserted
        /// earlier in the same upgrade is also rewritten.
        /// </summary>
        public bool CanExecute(MigrationResult migrationResult)
        {
            var result = false;
            if (migrationResult.IsSuccessful 
                && migrationResult.DatabaseType == DbContextType.ApplicationStore
                && migrationResult.OldVersion < 20
                && migrationResult.NewVersion >= 20)
            {
                result = true;
            }
            return result;
        }

        public void Execute(MigrationResult migrationResult)
        {
            // First get all signatures from DB
            var dbSignatures = storageContext.Signatures.AsEnumerable().ToList();
            // HasFlag matches any signature whose flags include Default, even when combined with
            // other flags.
            foreach (var dbSignature in dbSignatures)
            {
                // We want to update the default signature (flag)
                if (dbSignature.Type.HasFlag(SignatureFlags.SystemDefault))
                {
                    dbSignature.Content = this.defaultSignatureText;
                }
            }
            // Every signature is passed to Update, including those left unchanged.
            storageContext.Signatures.Update(dbSignatures);
        }
    }
}

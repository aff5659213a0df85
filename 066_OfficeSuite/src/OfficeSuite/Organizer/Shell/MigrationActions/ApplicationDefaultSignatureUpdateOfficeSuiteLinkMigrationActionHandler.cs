/*
 * Overwrites the body of the system-default signature when an application-store migration crosses
 * version 9. CanExecute passes only for a successful ApplicationStore migration with OldVersion
 * from 1 to 8 and NewVersion 9 or more. Execute then finds signatures flagged SystemDefault, takes
 * the first, replaces its Content with the fixed HTML and saves it.
 */
using System.Linq;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Shell.MigrationActions
{
    internal class ApplicationDefaultSignatureUpdateOfficeSuiteLinkMigrationActionHandler : IApplicationStoreMigrationActionHandler
    {
        private readonly IAppStoreDbContext context;
        private readonly string defaultSignatureText = "<div>Sent with ElranexMail for Windows PC</div>" +
                                                       "<a href='https://www.mail-app.example' style='text-decoration:none; color:#2562AB;'>www.mail-app.example</a>";

        public ApplicationDefaultSignatureUpdateOfficeSuiteLinkMigrationActionHandler(IAppStoreDbContext context)
        {
            this.context = context;
        }
        public bool CanExecute(MigrationResult migrationResult)
        {
            // OldVersion > 0 keeps version 0 out, so 4 → 9 runs while 0 → 9 and 9 → 10 do not.
            return migrationResult.IsSuccessful 
                && migrationResult.DatabaseType == DbContextType.ApplicationStore 
                && migrationResult.OldVersion > 0 
                && migrationResult.OldVersion < 9
                && migrationResult.NewVersion >= 9;
        }
        public void Execute(MigrationResult migrationResult)
        {
            var signature = context.Signatures.FindByFlags(SignatureFlags.SystemDefault).FirstOrDefault();
            // With no SystemDefault signature nothing is written. If several carry the flag, only
            // the first is changed.
            if (signature != null)
            {
                signature.Content = this.defaultSignatureText;
                context.Signatures.Update(new[] { signature });
            }
        }
    }
}

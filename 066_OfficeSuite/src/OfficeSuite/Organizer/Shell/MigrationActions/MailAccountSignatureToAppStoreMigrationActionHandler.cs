/*
 * Moves a mail account's legacy signature text into the app-store signature table after an
 * app-store migration crosses the signature-management version. Custom text becomes a new numbered
 * signature, which is linked to the new-mail, reply and forward slots only when the account had
 * signatures enabled. Text containing the default marker instead points all three slots at the
 * system default signature. In both cases the old text setting is removed.
 */
using OfficeSuite.Mail.Common;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Shell.MigrationActions;

public class MailAccountSignatureToAppStoreMigrationActionHandler : IAccountStoreMigrationActionHandler
{
    private const string defaultSignatureTextToCheck = "Sent with ElranexMail for Windows PC";
    private readonly IAppStoreDbContext storageContext;
    private readonly IAccountSettingsService accountSettingsService;
    private readonly IGlobalSettings settings;
    private readonly ISignatureService signatureService;

    /// <summary>
    /// Static, so numbering is shared by every instance in the process: the first migrated account
    /// gets "Signature 1", the next "Signature 2".
    /// </summary>
    private static int migratedSignatureCount = 0;

    public MailAccountSignatureToAppStoreMigrationActionHandler(IAppStoreDbContext storageContext, IAccountSettingsService accountSettingsService,
        IGlobalSettings settings, ISignatureService signatureService)
    {
        this.storageContext = storageContext;
        this.accountSettingsService = accountSettingsService;
        this.settings = settings;
        this.signatureService = signatureService;
    }

    public bool CanExecute(MigrationResult migrationResult)
    {
        var canExecute = false;

        // Example with ManageSignaturesInitialMigration = 10: an upgrade from 9 to 10 qualifies,
        // while an old version of 10, or an old version of 0, does not.
        if (migrationResult.IsSuccessful &&
            migrationResult.DatabaseType == DbContextType.AppStoreDbContext &&
            migrationResult.OldVersion > 0 &&
            migrationResult.OldVersion < settings.ManageSignaturesInitialMigration &&
            migrationResult.NewVersion >= settings.ManageSignaturesInitialMigration)
        {
            canExecute = true;
        }

        return canExecute;
    }

    public void Execute(MigrationResult migrationResult)
    {
        var signatureText = accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.Signature);

        if (!signatureText.Contains(defaultSignatureTextToCheck))
        {
            migratedSignatureCount++;

            var signature = new Signature
            {
                Name = $"Signature {migratedSignatureCount}",
                Type = SignatureFlags.Mail,
                Content = signatureText
            };

            storageContext.Signatures.Insert(new[] { signature });

            // Uses the Id read from the signature after the insert; with signatures disabled the
            // content is kept, but no slot points at it.
            if (accountSettingsService.GetValue<bool>(MailAccountSettingsDefinitions.UseSignature))
            {
                accountSettingsService.SetValue(MailAccountSettingsDefinitions.NewMailSignatureId, signature.Id);
                accountSettingsService.SetValue(MailAccountSettingsDefinitions.ReplySignatureId, signature.Id);
                accountSettingsService.SetValue(MailAccountSettingsDefinitions.ForwardSignatureId, signature.Id);
            }
        }
        else
        {
            // Falls back to 0 when no system default signature exists.
            var systemDefaultSignatureId = signatureService.GetSystemDefaultSignature()?.Id ?? 0;

            accountSettingsService.SetValue(MailAccountSettingsDefinitions.NewMailSignatureId, systemDefaultSignatureId);
            accountSettingsService.SetValue(MailAccountSettingsDefinitions.ReplySignatureId, systemDefaultSignatureId);
            accountSettingsService.SetValue(MailAccountSettingsDefinitions.ForwardSignatureId, systemDefaultSignatureId);
        }

        // Runs in both branches, after the legacy text has been read and used.
        accountSettingsService.RemoveValue<string>(MailAccountSettingsDefinitions.Signature);
    }
}

using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Mail.Wpf.Data;

/// <summary>
/// Returns the stored preferences of a folder; the first load of a folder stores its defaults, so
/// later changes to the returned instance are kept. No folder, no preferences.
/// </summary>
public class MailPreferencesService : IMailPreferencesService
{
    private readonly IMailPreferencesStorageService storageService;

    public MailPreferencesService(IMailPreferencesStorageService storageService)
    {
        this.storageService = storageService;
    }

    public MailFolder LoadPreferences(AccountFolder accountFolder)
    {
        if (accountFolder == null)
        {
            return null;
        }

        var mailFolder = storageService.Get(accountFolder.Account, accountFolder.FolderId);
        if (mailFolder == null)
        {
            mailFolder = new MailFolder(accountFolder.Account, accountFolder.FolderId);
            storageService.Add(mailFolder);
        }

        return mailFolder;
    }
}

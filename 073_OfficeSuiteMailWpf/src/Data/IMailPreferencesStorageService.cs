/*
 * Stores MailFolder view preferences, looked up by account and folder id.
 */
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Wpf.Data;

public interface IMailPreferencesStorageService
{
    MailFolder Get(Account account, ulong folderId);

    void Add(MailFolder mailFolder);
}

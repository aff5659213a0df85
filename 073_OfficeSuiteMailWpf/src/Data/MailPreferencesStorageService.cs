using System.Collections.Generic;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Wpf.Data;

/// <summary>
/// Keeps the view preferences of each folder in memory, keyed by account and folder id.
/// </summary>
public class MailPreferencesStorageService : IMailPreferencesStorageService
{
    private readonly Dictionary<(Account, ulong), MailFolder> preferencesStore = new Dictionary<(Account, ulong), MailFolder>();

    public MailFolder Get(Account account, ulong folderId) =>
        preferencesStore.TryGetValue((account, folderId), out var mailFolder) ? mailFolder : null;

    public void Add(MailFolder mailFolder) => preferencesStore[(mailFolder.Account, mailFolder.FolderId)] = mailFolder;
}

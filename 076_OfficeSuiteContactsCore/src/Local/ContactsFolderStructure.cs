/*
 * Creates the account's root contacts folder when none exists, naming it from the account's
 * contacts display-name setting. The lookup and the insert share one database transaction. Special
 * folders need no work here.
 */
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Contacts.Core.Local;

public class ContactsFolderStructure : IContactsFolderStructure
{
    private readonly IAccountSettingsService accountSettingsService;
    private readonly IContactsAccountDbContext dbContext;

    public ContactsFolderStructure(IAccountSettingsService accountSettingsService,
        IContactsAccountDbContext dbContext)
    {
        this.accountSettingsService = accountSettingsService;
        this.dbContext = dbContext;
    }

    public void EnsureLocalFolders()
    {
        // The lookup and the insert run in one transaction. If Insert throws, Commit is skipped
        // and disposing tr ends the transaction without committing.
        using var tr = dbContext.BeginTransaction();
        var rootFolder = dbContext.Folders.FindRoot();
        // The insert runs only when no root is found, so repeated calls leave an existing root and
        // its name unchanged.
        if (rootFolder == null)
        {
            rootFolder = new Folder
            {
                Name = accountSettingsService.GetValue<string>(ContactsAccountSettingsDefinitions.ContactsDisplayName),
                IsExpanded = true,
                IsChecked = true,
                Local = true
            };
            dbContext.Folders.Insert(new[] { rootFolder });
        }

        tr.Commit();
    }

    /// <summary>
    /// Has no body; calling it changes nothing.
    /// </summary>
    public void EnsureSpecialFolders()
    {
    }
}

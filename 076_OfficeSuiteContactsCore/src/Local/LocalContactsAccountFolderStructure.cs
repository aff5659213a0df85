/*
 * Prepares the folder tree of a local contacts account in one transaction. It first creates the
 * root folder if it is missing, named from the contacts display-name setting. It then shapes the
 * root's children by provider. For an account that counts as Gmail, every subfolder of the root is
 * deleted. For any other account, exactly one local "Contacts" subfolder is ensured under the
 * root. IsGmail reads two account settings each time it is evaluated.
 */
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Contacts.Core.Local;

public class LocalContactsAccountFolderStructure : IContactsFolderStructure
{
    private readonly IAccountSettingsService accountSettingsService;
    private readonly IContactsAccountDbContext dbContext;

    public LocalContactsAccountFolderStructure(IAccountSettingsService accountSettingsService,
        IContactsAccountDbContext dbContext)
    {
        this.accountSettingsService = accountSettingsService;
        this.dbContext = dbContext;
    }

    public void EnsureLocalFolders()
    {
        // Root creation and the subfolder changes commit together. An exception anywhere skips
        // Commit, and disposing tr ends the transaction without committing.
        using var tr = dbContext.BeginTransaction();
        var rootFolder = dbContext.Folders.FindRoot();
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

        if (IsGmail)
        {
            // The children are collected into an array and removed in a single Delete call. Local
            // and non-local subfolders are removed alike.
            var subfolders = dbContext.Folders.FindSubfolders(rootFolder.Id).ToArray();
            dbContext.Folders.Delete(subfolders);
        }
        else
        {
            // Only local children are considered. SingleOrDefault throws InvalidOperationException
            // when more than one exists, and that exception escapes before Commit.
            var subfolder = dbContext.Folders.FindSubfolders(rootFolder.Id)
                .Where(f => f.Local)
                .SingleOrDefault();
            if (subfolder == null)
            {
                // ParentFolderId links the new folder to the root that was found or just inserted
                // above. It receives read, write, create, delete and modify rights and is typed as
                // both a folder and a collection.
                subfolder = new Folder
                {
                    Name = "Contacts",
                    Local = true,
                    IsChecked = true,
                    ParentFolderId = rootFolder.Id,
                    UserPrivileges = UserPrivileges.Read | UserPrivileges.Write | UserPrivileges.Create |
                                     UserPrivileges.Delete | UserPrivileges.Modify,
                    ResourceTypes = ResourceTypes.Folder | ResourceTypes.Collection
                };
                dbContext.Folders.Insert([
                    subfolder
                ]);
            }
        }

        tr.Commit();
    }

    public void EnsureSpecialFolders()
    {
    }

    /// <summary>
    /// True only when a refresh token is stored and the provider setting is Gmail. A Gmail provider
    /// with an empty token counts as non-Gmail, so that account gets the Contacts subfolder.
    /// </summary>
    private bool IsGmail =>
        !string.IsNullOrEmpty(accountSettingsService.GetValue<string>(
            OfficeSuite.Organizer.Common.AccountSettingsDefinitions.RefreshToken)) &&
        accountSettingsService.GetValue<OfficeSuite.Organizer.Common.Enums.ServerProviderType>(
            OfficeSuite.Organizer.Common.AccountSettingsDefinitions.ServerProviderType) ==
        OfficeSuite.Organizer.Common.Enums.ServerProviderType.Gmail;
}

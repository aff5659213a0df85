/*
 * Manages contact address book folders in the account database, covering reading the tree and
 * creating, renaming, moving, updating and soft-deleting folders. Local changes are recorded as
 * flags: created folders carry New, deleted ones Deleted, and edits to a folder not flagged New
 * add Modified. Deleting first marks the folder's contacts through the contacts service and then
 * flags the folder. UpdateFolderAsync runs a caller's edit on the folder dispatcher, then stores
 * the folder through the same flag rule as UpdateFolder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Storage.Enums;

namespace OfficeSuite.Contacts.Core.Services;

internal class ContactsFolderDataService : IContactsFolderDataService
{
    /// <summary>
    /// Passed to HasModification in UpdateFolder, and only a true result there can add Modified.
    /// </summary>
    private const ulong FolderFlagsColumnBit = 2048;

    private readonly IContactsFolderActionThreadPoolDispatcher folderThreadPoolDispatcher;
    private readonly IContactsService contactsService;
    private readonly IContactsAccountDbContext dbContext;

    public ContactsFolderDataService(IContactsFolderActionThreadPoolDispatcher folderThreadPoolDispatcher, IContactsService contactsService, IContactsAccountDbContext dbContext)
    {
        this.folderThreadPoolDispatcher = folderThreadPoolDispatcher;
        this.contactsService = contactsService;
        this.dbContext = dbContext;
    }

    private void InsertFolder(Folder newFolder)
    {
        dbContext.Folders.Insert(newFolder);
    }

    public Folder GetDefaultFolder()
    {
        var rootFolder = GetRootFolder();
        // Only the root's direct children are candidates, not deeper folders.
        return GetDefaultFolder(GetSubFolders(rootFolder.Id));
    }

    private static Folder GetDefaultFolder(IEnumerable<Folder> candidates)
    {
        // The lowest Id that passes CanManipulate wins. For example, children 5 (failing
        // CanManipulate), 7 and 9 give 7. The result is null when none pass.
        return candidates.OrderBy(f => f.Id).FirstOrDefault(f => f.CanManipulate());
    }

    public Folder GetRootFolder()
    {
        return dbContext.Folders.FindRoot();
    }

    public IEnumerable<Folder> GetSubFolders(ulong folderId)
    {
        return dbContext.Folders.FindSubfolders(folderId);
    }

    public IEnumerable<Folder> GetFolders(IEnumerable<ulong> folderIds)
    {
        return dbContext.Folders.Find(folderIds.ToArray());
    }

    public Folder GetFolder(ulong folderId)
    {
        return dbContext.Folders.Find(folderId);
    }

    public ulong CreateNewFolder(string folderName, ulong parentFolderId)
    {
        return CreateNewFolderEntity(folderName, parentFolderId).Id;
    }

    public Folder CreateNewFolderEntity(string folderName, ulong parentFolderId)
    {
        // Starting as New means later renames, moves and updates leave Modified off for this
        // folder.
        Folder newFolder = new Folder
        {
            Name = folderName,
            ParentFolderId = parentFolderId,
            UserPrivileges = UserPrivileges.All,
            FolderFlags = Organizer.Common.Enums.FolderFlags.New,
            ResourceTypes = ResourceTypes.Collection | ResourceTypes.AddressBook
        };

        InsertFolder(newFolder);

        return newFolder;
    }

    private void MarkFolderAsDeleted(ulong folderId)
    {
        var folder = dbContext.Folders.Find(folderId);
        // An unknown Id is ignored and nothing is written.
        if (folder != null)
        {
            // Contacts are handled before the flag is set, and the folder row is updated rather
            // than removed.
            MarkAllContactsAsDeleted(folder.Id);
            folder.SetFolderFlags(Organizer.Common.Enums.FolderFlags.Deleted);
            dbContext.Folders.Update(folder);
        }
    }

    private void MarkAllContactsAsDeleted(ulong folderId)
    {
        contactsService.DeleteContactsByFolder(folderId);
    }

    public virtual void DeleteFolder(ulong folderId)
    {
        MarkFolderAsDeleted(folderId);
    }

    public bool RenameFolder(ulong folderId, string newName)
    {
        var result = false;
        var folder = dbContext.Folders.Find(folderId);

        // Returns false with no write for a missing folder or an unchanged name.
        if (folder != null && folder.Name != newName)
        {
            folder.Name = newName;
            // A folder still flagged New is not on the server yet, so it is not also marked
            // Modified; it gets created with the new name.
            if (!folder.FolderFlags.HasFlag(Organizer.Common.Enums.FolderFlags.New))
            {
                folder.FolderFlags |= Organizer.Common.Enums.FolderFlags.Modified;
            }
            dbContext.Folders.Update(folder);
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Moves the folders under the new parent; a folder already on the server is marked
    /// modified, as a rename is.
    /// </summary>
    public void MoveFolders(ulong newParentFolderId, IEnumerable<ulong> foldersIdsForMove)
    {
        // Ids with no stored folder are skipped, because only found folders are iterated.
        foreach (var folder in dbContext.Folders.Find(foldersIdsForMove.ToArray()))
        {
            folder.ParentFolderId = newParentFolderId;
            if (!folder.FolderFlags.HasFlag(Organizer.Common.Enums.FolderFlags.New))
            {
                folder.FolderFlags |= Organizer.Common.Enums.FolderFlags.Modified;
            }
            dbContext.Folders.Update(folder);
        }
    }

    private void StoreUpdatedFolder(Folder folder)
    {
        dbContext.Folders.Update(folder);
    }

    public bool UpdateFolder(Folder folder)
    {
        // The result reports only whether that check passed, while the folder is stored in every
        // case.
        var result = folder.HasModification(FolderFlagsColumnBit);
        if (result)
        {
            if (!folder.FolderFlags.HasFlag(Organizer.Common.Enums.FolderFlags.New))
            {
                folder.FolderFlags |= Organizer.Common.Enums.FolderFlags.Modified;
            }
        }

        StoreUpdatedFolder(folder);
        return result;
    }

    public Task UpdateFolderAsync(ulong folderId, System.Action<Folder> action)
    {
        return folderThreadPoolDispatcher.PostAsync((token) =>
        {
            // Cancellation is checked once, before the folder is read. Once the edit has started,
            // it runs through to the update.
            token.ThrowIfCancellationRequested();
            var folder = GetFolder(folderId);
            action(folder);
            UpdateFolder(folder);
        });
    }

    public IEnumerable<Folder> GetSubFoldersRecursive(ulong folderId)
    {
        return GetSubFolders(folderId, true);
    }

    private IEnumerable<Folder> GetSubFolders(ulong folderId, bool recursive)
    {
        var sf = new List<Folder>();
        // Each level is put into a list before recursing, and the order is depth-first with each
        // folder followed by its whole subtree. For example, A with children A1 and A2, then B,
        // gives A, A1, A2, B.
        foreach (Folder folder in GetSubFolders(folderId).ToList())
        {
            sf.Add(folder);
            if (recursive)
            {
                sf.AddRange(GetSubFolders(folder.Id, recursive));
            }
        }
        return sf;
    }

    public List<Folder> GetAllFolders()
    {
        // Loads every row with no filter, so folders flagged Deleted are included.
        return dbContext.Folders.AsEnumerable().ToList();

    }
}

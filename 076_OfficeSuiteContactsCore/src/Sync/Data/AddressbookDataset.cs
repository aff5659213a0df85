/*
 * Holds one address-book hierarchy as Folder entities: a root plus its direct children. It is
 * built either from server Addressbook records, converted with a principal id, or from folders
 * already stored. Update reconciles this set against another one, matching children by RemoteId
 * and writing inserts, deletes and updates through the given database context. Enumeration yields
 * the root first, then each child.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Framework.Extensions;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using OfficeSuite.Storage.Enums;
using System.Collections;

namespace OfficeSuite.Contacts.Core.Sync.Data;

public class AddressbookDataset : IEnumerable<Folder>
{
    public AddressbookDataset(
        Addressbook root,
        IEnumerable<Addressbook> children,
        ulong? principalId)
    {
        Root = root.ToFolderEntity(principalId);
        Children = children.Select(c => c.ToFolderEntity(principalId)).ToList();
    }

    public AddressbookDataset(Folder root, IEnumerable<Folder> children)
    {
        Root = root;
        Children = children.ToList();
    }

    public IReadOnlyList<Folder> Children { get; }

    public Folder Root { get; }

    /// <summary>
    /// Writes only when the target has never been linked to the server or its remote version
    /// differs, and the parent id selector runs only in that case.
    /// </summary>
    private static void UpdateServiceFolder(
        Folder targetFolder,
        Folder sourceFolder,
        Func<ulong?> parentFolderIdSelector,
        IContactsAccountDbContext context)
    {
        if (targetFolder.RemoteId == null ||
            targetFolder.RemoteVersionId != sourceFolder.RemoteVersionId)
        {
            targetFolder.UpdateFrom(sourceFolder);
            targetFolder.SyncStatus = SyncStatus.Synced;
            targetFolder.ParentFolderId = parentFolderIdSelector();

            context.Folders.Update(new[] { targetFolder });
        }
    }

    public void Update(
        AddressbookDataset other,
        IContactsAccountDbContext context,
        bool updateRoot)
    {
        if (updateRoot)
        {
            // The root gets a null parent, since default for ulong? is null.
            UpdateServiceFolder(Root, other.Root, () => default, context);
        }

        // Only incoming children flagged as address books take part, so other collections are
        // ignored for insert, update and delete.
        var otherChildrenAddressbooks = other.Children
            .Where(c => c.ResourceTypes.HasFlag(ResourceTypes.AddressBook))
            .ToList();

        foreach (var addressbookToAdd in otherChildrenAddressbooks.Where(
            c => Children.All(rc => rc.RemoteId != c.RemoteId)))
        {
            addressbookToAdd.ParentFolderId = Root.Id;
            addressbookToAdd.SyncStatus = SyncStatus.Synced;
            addressbookToAdd.IsChecked = true;
        }
        context.Folders.Insert(otherChildrenAddressbooks
            .Where(c => Children.All(rc => rc.RemoteId != c.RemoteId))
            .ToList());

        // With local children A and B and incoming B and C, C is inserted and B is updated. A is
        // deleted unless it is the default contacts folder or a local folder.
        var addressbooksToDelete = Children
            .Where(c => otherChildrenAddressbooks.All(rc => rc.RemoteId != c.RemoteId) &&
                        !c.FolderFlags.HasFlag(FolderFlags.DefaultContacts) &&
                        !c.Local);
        context.Folders.Delete(addressbooksToDelete.ToList());

        var addressbooksToUpdate = Children
            .Where(c => otherChildrenAddressbooks.Any(rc => rc.RemoteId == c.RemoteId));
        foreach (var addressbookToUpdate in addressbooksToUpdate)
        {
            // Single throws if two incoming address books share this RemoteId.
            var targetAddressbook = otherChildrenAddressbooks.Single(c =>
                c.RemoteId == addressbookToUpdate.RemoteId);

            addressbookToUpdate.UpdateFrom(targetAddressbook);
            addressbookToUpdate.ParentFolderId = Root.Id;
            addressbookToUpdate.SyncStatus = SyncStatus.Synced;
        }
        context.Folders.Update(addressbooksToUpdate.ToList());
    }

    public IEnumerator<Folder> GetEnumerator()
    {
        // A null root is skipped, so only the children are yielded.
        if (Root != null)
        {
            yield return Root;
        }

        foreach (var child in Children)
        {
            yield return child;
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

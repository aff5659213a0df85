/*
 * Gathers address-book data from every contacts account the application reports, except those
 * flagged IsTemp. It also sends single-account reads, saves and deletes to the account that
 * matches a given Account. GetAllEntries starts two background tasks per account, one for contacts
 * and one for groups, and streams each batch as soon as its task finishes. The folder listings
 * walk each account's folder tree depth-first from its root. Every account lookup goes through
 * GetContactsAccount, and several callers turn a missing account into null, false or an empty
 * result.
 */
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.Extensions;
using OfficeSuite.Contacts.Wpf.ServiceInterfaces;
using OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Contacts.Wpf.Services;

internal class AggregateContactsService : IAggregateContactsService
{
    private readonly IApplication application;
    private readonly ILogger logger;

    public AggregateContactsService(IApplication application, ILogger logger)
    {
        this.application = application;
        this.logger = logger;
    }

    /// <summary>
    /// Each yielded batch holds one account's contacts or one account's groups, so N accounts give
    /// 2N batches, which arrive in completion order. For example, with accounts A and B, B's groups
    /// may arrive first if that query finishes first. With no accounts the stream is empty.
    /// </summary>
    public async IAsyncEnumerable<IEnumerable<AddressbookEntryViewModel>> GetAllEntries()
    {
        var tasks = new List<Task<IEnumerable<AddressbookEntryViewModel>>>();

        var accounts = application.GetAccounts<IContactsAccount>();

        var unclosedAccounts = accounts.Where(acc => !acc.IsTemp);

        foreach (var contactsAccount in unclosedAccounts)
        {
            tasks.Add(Task.Run(() =>
            {
                // The folders are indexed by Id once per account, so each contact's folder is
                // found with a dictionary lookup instead of a query per contact. ToDictionary
                // throws if two folders share an Id.
                var allFolders = contactsAccount.Folders.GetAllFolders()
                    .ToDictionary(f => f.Id, f => f);

                // Select is deferred, so the mapping to view models runs when the consumer
                // enumerates the batch, not inside Task.Run.
                return contactsAccount.Contacts.GetAllContactsMinData()
                    .Select(contact =>
                    {
                        // A contact whose FolderId has no match gets a null folder and is
                        // therefore marked as not manipulable.
                        allFolders.TryGetValue(contact.FolderId, out Folder? contactFolder);

                        return (AddressbookEntryViewModel)GetContactEntry(contact, contactFolder);
                    });
            }));

            tasks.Add(Task.Run(() => contactsAccount.Groups.GetAll()
                .Select(group => (AddressbookEntryViewModel)new GroupEntryViewModel(contactsAccount.Account, group.FolderId, group.Id, group.Name))));
        }

        // WhenAny hands back whichever task finished first. Removing that task keeps it from being
        // yielded twice and lets the loop end once the list is empty.
        while (tasks.Count > 0)
        {
            Task<IEnumerable<AddressbookEntryViewModel>> completed = await Task.WhenAny(tasks)
                .ConfigureAwait(false);

            tasks.Remove(completed);

            // Awaiting a finished task returns its result without blocking, or rethrows its
            // exception, which ends the enumeration; any tasks still in the list are then no
            // longer awaited.
            IEnumerable<AddressbookEntryViewModel> result = await completed
                .ConfigureAwait(false);

            yield return result;
        }
    }

    /// <summary>
    /// When the folder is null, the ?? fallback makes the entry not manipulable.
    /// </summary>
    private ContactEntryViewModel GetContactEntry(ContactMinData contact, Folder? folder)
    {
        return new ContactEntryViewModel(
            contact.Account,
            contact.FolderId,
            contact.Id,
            contact.Email,
            contact.DisplayName,
            folder?.CanManipulate() ?? false);
    }

    /// <summary>
    /// Returns null when the account cannot be resolved or no contact has that id.
    /// </summary>
    public ContactEntryViewModel? GetContactEntry(ulong contactId, Account account)
    {
        var contactsAccount = GetContactsAccount(account);

        var contact = contactsAccount?.Contacts.GetContactMinDataById(contactId);

        if (contactsAccount is null || contact is null)
        {
            return null;
        }

        var folder = contactsAccount.Folders.GetFolder(contact.FolderId);

        return GetContactEntry(contact, folder);
    }

    /// <summary>
    /// The entry is built with the Account the caller passed in, not with one read from the group.
    /// </summary>
    public GroupEntryViewModel GetGroupEntry(ulong groupId, Account account)
    {
        var group = GetContactsAccount(account).Groups.GetGroupById(groupId);
        return new GroupEntryViewModel(account, group.FolderId, group.Id, group.Name);
    }

    /// <summary>
    /// Runs lazily, one account at a time. The root folder itself is never yielded, only its
    /// descendants, and each is tagged with the root's name. For a root "Contacts" with children A
    /// (containing A1) and B, the output is A, A1, B, all tagged "Contacts".
    /// </summary>
    public IEnumerable<FolderViewModel> GetAllFolders()
    {
        var unclosedAccounts = application.GetAccounts<IContactsAccount>().Where(acc => !acc.IsTemp);

        foreach (var contactsAccount in unclosedAccounts)
        {
            var f = contactsAccount.Folders.GetRootFolder();
            
            foreach (var folder in GetSubfoldersRecursive(f, f.Name, contactsAccount))
            {
                yield return folder;
            }
        }
    }

    /// <summary>
    /// Pre-order traversal: a folder is yielded before its subtree, and its subtree before the next
    /// sibling. A hidden folder's whole subtree is skipped, because the recursion only descends
    /// into folders that pass the filter.
    /// </summary>
    private IEnumerable<FolderViewModel> GetSubfoldersRecursive(Folder parentFolder, string rootFolderName,
        IContactsAccount contactsAccount)
    {
        foreach (var childFolder in contactsAccount.Folders.GetSubFolders(parentFolder.Id)
                     .Where(f => !f.Name.IsHiddenFromUiFolderName()))
        {
            var folder = new FolderViewModel(childFolder.Id, contactsAccount.Account, childFolder.Name, rootFolderName,
                childFolder.CanManipulate());
            yield return folder;

            foreach (var sub in GetSubfoldersRecursive(childFolder, rootFolderName, contactsAccount))
            {
                yield return sub;
            }
        }
    }

    /// <summary>
    /// Uses the same traversal and order as GetAllFolders, and adds the limits on emails, addresses
    /// and phones.
    /// </summary>
    public IEnumerable<FolderViewModelExtended> GetAllFoldersExtended()
    {
        var unclosedAccounts = application.GetAccounts<IContactsAccount>().Where(acc => !acc.IsTemp);

        foreach (var contactsAccount in unclosedAccounts)
        {
            var f = contactsAccount.Folders.GetRootFolder();
            
            foreach (var folder in GetSubfoldersExtendedRecursive(f, f.Name, contactsAccount))
            {
                yield return folder;
            }
        }
    }

    private IEnumerable<FolderViewModelExtended> GetSubfoldersExtendedRecursive(Folder parentFolder,
        string rootFolderName,
        IContactsAccount contactsAccount)
    {
        foreach (var childFolder in contactsAccount.Folders.GetSubFolders(parentFolder.Id)
                     .Where(f => !f.Name.IsHiddenFromUiFolderName()))
        {
            // The three limits come from the account's settings, so every folder of one account
            // carries the same values.
            var folder = new FolderViewModelExtended(childFolder.Id, contactsAccount.Account, childFolder.Name,
                rootFolderName, childFolder.CanManipulate(), contactsAccount.Settings.MaxEmailsCount,
                contactsAccount.Settings.MaxAddressesCount, contactsAccount.Settings.MaxPhonesCount);
            yield return folder;

            foreach (var sub in GetSubfoldersExtendedRecursive(childFolder, rootFolderName, contactsAccount))
            {
                yield return sub;
            }
        }
    }

    /// <summary>
    /// Returns null when the account cannot be resolved.
    /// </summary>
    public Contact? GetContact(ulong contactId, Organizer.Common.Data.Account account)
    {
        return GetContactsAccount(account)?.Contacts.GetContactById(contactId);
    }

    public Group? GetGroup(ulong groupId, Organizer.Common.Data.Account account)
    {
        return GetContactsAccount(account)?.Groups.GetById(groupId);
    }

    public void SaveContact(Contact contact, Organizer.Common.Data.Account account)
    {
        var contactsAccount = GetContactsAccount(account);

        // An Id of 0 marks a contact that has not been stored yet, so it is created; any other Id
        // is updated in place.
        if (contact.Id == 0)
        {
            contactsAccount.Contacts.CreateContact(contact);
        }
        else
        {
            contactsAccount.Contacts.UpdateContact(contact);
        }
    }

    /// <summary>
    /// group is passed by ref so the update path can hand a changed group back to the caller. Id 0
    /// selects insert, as in SaveContact.
    /// </summary>
    public void SaveGroup(ref Group group, Organizer.Common.Data.Account account)
    {
        var contactsAccount = GetContactsAccount(account);
        if (group.Id == 0)
        {
            contactsAccount.Groups.Insert(group);
        }
        else
        {
            contactsAccount.Groups.Update(ref group);
        }
    }

    public void DeleteContact(ulong contactId, Organizer.Common.Data.Account account)
    {
        GetContactsAccount(account).Contacts.DeleteContact(contactId);
    }

    public void DeleteContacts(IReadOnlyList<ulong> contactIds, Organizer.Common.Data.Account account)
    {
        GetContactsAccount(account).Contacts.DeleteContacts(contactIds);
    }

    public void DeleteGroups(IReadOnlyList<ulong> groups, Organizer.Common.Data.Account account)
    {
        GetContactsAccount(account).Groups.Delete(groups);
    }

    public void DeleteGroup(ulong groupId, Organizer.Common.Data.Account account)
    {
        GetContactsAccount(account).Groups.Delete(groupId);
    }

    /// <summary>
    /// Grouping by Account resolves each account once. Both delete calls run for every account,
    /// even when one of the id lists is empty.
    /// </summary>
    public void DeleteEntries(IEnumerable<AddressbookEntryViewModel> entries)
    {
        foreach (var grouping in entries.GroupBy(c => c.Account))
        {
            var contactsAccount = GetContactsAccount(grouping.Key);

            var ids = grouping.OfType<ContactEntryViewModel>().Select(c => c.Id).ToList();
            contactsAccount.Contacts.DeleteContacts(ids);

            var groupIds = grouping.OfType<GroupEntryViewModel>().Select(g => g.Id).ToList();
            contactsAccount.Groups.Delete(groupIds);
        }
    }

    public void UpdateGroupContact(GroupContact groupContact, Organizer.Common.Data.Account account)
    {
        GetContactsAccount(account).Groups.Update(groupContact);
    }

    public bool ContactExists(ulong contactId, Organizer.Common.Data.Account account)
    {
        // Returns false when the account cannot be resolved.
        return GetContactsAccount(account)?.Contacts.ContactExists(contactId) ?? false;
    }

    public IEnumerable<Contact> GetContacts(IReadOnlyList<ulong> ids, Organizer.Common.Data.Account account)
    {
        var contactsAccount = GetContactsAccount(account);

        // A missing account gives an empty sequence rather than null, so callers can enumerate the
        // result directly.
        if (contactsAccount is null)
        {
            return Enumerable.Empty<Contact>();
        }

        return contactsAccount.Contacts.GetContacts(ids);
    }

    /// <summary>
    /// The single point that maps an Account to its IContactsAccount; the nullable result lets
    /// callers detect an unknown account.
    /// </summary>
    private IContactsAccount? GetContactsAccount(Organizer.Common.Data.Account account)
    {
        return application.GetAccount<IContactsAccount>(account);
    }
}

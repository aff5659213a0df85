using System.Collections.Generic;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Contacts.Wpf.ServiceInterfaces;

/// <summary>
/// The contacts, groups and folders of all open contacts accounts, as the contacts screens read and change them.
/// </summary>
public interface IAggregateContactsService
{
    IAsyncEnumerable<IEnumerable<AddressbookEntryViewModel>> GetAllEntries();

    ContactEntryViewModel? GetContactEntry(ulong contactId, Account account);

    GroupEntryViewModel GetGroupEntry(ulong groupId, Account account);

    IEnumerable<FolderViewModel> GetAllFolders();

    IEnumerable<FolderViewModelExtended> GetAllFoldersExtended();

    Contact? GetContact(ulong contactId, Account account);

    Group? GetGroup(ulong groupId, Account account);

    void SaveContact(Contact contact, Account account);

    void SaveGroup(ref Group group, Account account);

    void DeleteContact(ulong contactId, Account account);

    void DeleteContacts(IReadOnlyList<ulong> contactIds, Account account);

    void DeleteGroups(IReadOnlyList<ulong> groups, Account account);

    void DeleteGroup(ulong groupId, Account account);

    void DeleteEntries(IEnumerable<AddressbookEntryViewModel> entries);

    void UpdateGroupContact(GroupContact groupContact, Account account);

    bool ContactExists(ulong contactId, Account account);

    IEnumerable<Contact> GetContacts(IReadOnlyList<ulong> ids, Account account);
}

/*
 * Client-side contact store built on the shared data service; it deletes by folder, lists
 * unsynchronized contacts and clears the removed flag on a batch of contacts.
 */
using System.Collections.Generic;

using OfficeSuite.Contacts.Core.Sync.Services.Data;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Core.Sync.Services.ClientToServer;

public interface IClientContactsDataService : IContactsDataService
{
    void DeleteByFolder(int folderId);

    IReadOnlyList<Contact> GetUnsynchronizedContacts();

    void ClearRemovedFlag(IReadOnlyList<Contact> contacts);
}

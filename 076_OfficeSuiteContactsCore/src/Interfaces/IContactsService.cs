/*
 * Main contact data API. It reads contacts in full or as minimal data, by id, by folder or through
 * a sorted and filtered query. It creates, updates and deletes them one at a time, in bulk or by
 * folder, and copies or imports them into a folder. Import also works with sets of component ids
 * to decide which incoming ids go into the destination folder.
 */
using System;
using System.Collections.Generic;

using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Tasks;

namespace OfficeSuite.Contacts.Core.Interfaces;

public interface IContactsService
{
    IReadOnlyList<ContactMinData> GetAllContactsMinData();

    IReadOnlyList<Contact> GetContacts(IReadOnlyList<ulong> ids);

    ContactMinData GetContactMinDataById(ulong contactId);

    Contact GetContactById(ulong contactId);

    IReadOnlyList<Contact> GetByFolderId(ulong folderId);

    List<IComparable[]> GetContacts(SortProperty[] sortProperties, string where);

    Dictionary<ListItemId, ContactMinData> GetContactsData(IEnumerable<ulong> uniqueItemIds);

    bool CreateContact(Contact contact);

    bool UpdateContact(Contact contact);

    bool DeleteContact(ulong contactId);

    void DeleteContactsByFolder(ulong folderId);

    void DeleteContacts(IReadOnlyList<ulong> contactIds);

    bool ContactExists(ulong contactId);

    void CopyContacts(IEnumerable<Contact> contacts, Folder destinationFolder, bool generateNewUid = true);

    /// <summary>
    /// runSynchronization defaults to true here, as generateNewUid does in CopyContacts, so callers
    /// must pass false explicitly to opt out of either.
    /// </summary>
    void ImportContacts(IEnumerable<Contact> contacts, ulong destinationFolderId, ImportOptions importOptions, IProgressReportObserver progressReportObserver, bool runSynchronization = true);

    /// <summary>
    /// Takes the component ids already present, the incoming ones, the target folder and the import
    /// options, and returns the ids picked for import.
    /// </summary>
    IReadOnlyList<string> GetComponentIdsForImport(HashSet<string> existingComponentIds, IEnumerable<string> componentIds, ulong destinationFolderId, ImportOptions importOptions);
    
    HashSet<string> GetComponentIds(ulong folderId);
}

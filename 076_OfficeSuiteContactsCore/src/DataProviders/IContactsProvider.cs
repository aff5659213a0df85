/*
 * Declares read-only lookups of stored Contact entities by remote id, by component id within a
 * folder, by numeric contact id or folder id, plus an existence check; no member here writes data.
 */
using System.Collections.Generic;

using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Core.DataProviders;

public interface IContactsProvider
{
    Contact GetByRemoteId(string remoteId);

    IReadOnlyList<Contact> GetByRemoteIds(IReadOnlyList<string> remoteIds);

    Contact GetByComponentIdAndFolder(string componentId, ulong folderId);

    IReadOnlyList<Contact> GetByComponentIdsAndFolder(IEnumerable<string> contactIdentifiers, ulong folderId);

    Contact GetByContactId(ulong contactId);

    IReadOnlyList<Contact> GetByFolderId(ulong folderId);

    IReadOnlyList<Contact> GetByIds(IReadOnlyList<ulong> ids);

    IReadOnlyList<Contact> GetContacts(IReadOnlyList<ulong> ids);

    bool ContactExists(ulong contactId);
}

/*
 * Server-side contact store that adds an update made only against an original copy, setting the
 * remote id and etag of a contact found by component id and folder, and clearing a sync flag; each
 * of these returns a success flag.
 */
using OfficeSuite.Contacts.Core.Sync.Services.Data;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;

public interface IServerContactsDataService : IContactsDataService
{
    bool UpdateIfUnchanged(Contact originalContact, Contact updatedContact, out Contact result);

    bool TrySetRemoteIdAndETag(string componentId, ulong folderId, string remoteId, string etag);

    bool TryClearFlag(string componentId, ulong folderId, SyncFlag syncFlag);
}

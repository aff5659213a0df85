/*
 * Contact repository adding lookups by sync flag, remote id, component id, folder and email.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Storage.RepositoryInterfaces
{
    public interface IContactRepository : IDataRepository<Contact, ContactColumn>
    {
        /// <summary>
        /// The NotSyncFlag lookups select contacts whose SyncFlag differs from the given flag, one
        /// of them limited to a single folder.
        /// </summary>
        IReadOnlyList<Contact> FindContactsByNotSyncFlag(SyncFlag flag);
        IReadOnlyList<Contact> FindContactsByFolderIdAndNotSyncFlag(ulong folderId, SyncFlag flag);
        IReadOnlyList<Contact> FindContactsBySyncFlag(SyncFlag flag);
        IReadOnlyList<Contact> GetByRemoteId(string remoteId);
        IReadOnlyList<Contact> FindContactsByComponentIdAndFolder(string componentId, ulong folderId);
        /// <summary>
        /// Takes many component ids at once against one folder, where
        /// FindContactsByComponentIdAndFolder takes a single id.
        /// </summary>
        IReadOnlyList<Contact> FindContactsByComponentIdsAndFolderId(IEnumerable<string> componentIds, ulong folderId);
        IReadOnlyList<EmailContact> GetByEmail(string email);

        /// <summary>
        /// Maps each RemoteId in one folder to its RemoteVersionId, both string columns of the
        /// contact row.
        /// </summary>
        IReadOnlyDictionary<string, string> GetRemoteIdVersionIdMapByFolderId(ulong folderId);
    }
}

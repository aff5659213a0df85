/*
 * Folder storage contract that extends the generic repository with lookups returning folders with
 * metadata: by parent folder, by a list of ids, or the root.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Storage.Data;
using System.Collections.Generic;

namespace OfficeSuite.Contacts.Storage.Repositories
{
    public interface IFolderRepository : IDbRepository<Folder>
    {
        IEnumerable<Folder> GetSubfoldersWithMetadata(int folderId);

        IEnumerable<Folder> GetFoldersWithMetadata(IEnumerable<int> folderIds);

        Folder GetRootFolderWithMetadata();
    }
}

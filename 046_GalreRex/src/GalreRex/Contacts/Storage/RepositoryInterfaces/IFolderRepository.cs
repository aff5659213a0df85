/*
 * Contact folder repository contract that joins generic folder storage with change observation and
 * adds folder-specific queries.
 */
using OfficeSuite.Contacts.Storage.Entities;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.RepositoryInterfaces;
using OfficeSuite.Storage.Enums;

namespace OfficeSuite.Contacts.Storage.RepositoryInterfaces;

public interface IFolderRepository : IFolderRepository<Folder, FolderColumn>, IObservableDataRepository<Folder, FolderColumn>
{
    /// <summary>
    /// Filters folders on both resource type and sync status at once.
    /// </summary>
    IReadOnlyList<Folder> FindByResourceTypeAndSyncStatus(ResourceTypes resourceTypes, SyncStatus syncStatus);
    /// <summary>
    /// Removes the given folder together with its nested subfolders.
    /// </summary>
    void DeleteFolderAndAllSubfoldersResursive(Folder folder);
}

/*
 * Combines the shared folder repository with the observable repository for calendar Folder
 * entities. It adds lookups for inbox, outbox and default folders per user principal, and filters
 * by remote id, write access, resource type and sync status. It also adds recursive deletion of a
 * folder subtree.
 */
using OfficeSuite.Organizer.Storage.RepositoryInterfaces;
using OfficeSuite.Calendar.Storage.Entities;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Storage.Enums;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Storage.Repositories;

public interface IFolderRepository : IFolderRepository<Folder, FolderColumn>, IObservableDataRepository<Folder, FolderColumn>
{
    Folder FindLegacyInbox();
    Folder FindLegacyOutbox();
    Folder FindOutbox();
    Folder FindInboxByUserPrincipal(string principalName);
    IReadOnlyList<string> GetUserPrincipals();
    IReadOnlyList<Folder> FindNonLocalFoldersWithRemoteId();
    IReadOnlyList<Folder> FindCurrentPrincipalFoldersWithWriteAccessAndRemoteIdByName(string name);
    IReadOnlyList<Folder> FindChildFoldersWithoutRemoteId();
    Folder FindDefaultFolderByUserPrincipal(string principalName);
    IReadOnlyList<ulong> FindIdsByResourceTypesAndSyncStatus(ResourceTypes resourceTypes, SyncStatus syncStatus);
    IReadOnlyList<Folder> FindCheckedFolders();
    /// <summary>
    /// Deletes the given folder together with every nested subfolder.
    /// </summary>
    void DeleteFolderAndAllSubfoldersResursive(Folder folder);
}

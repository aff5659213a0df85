/*
 * Mirrors one Exchange folder hierarchy, under a well-known root folder, into a local cache of
 * TFolder items. SynchronizeAsync fetches the full remote hierarchy with no sync state, keeps only
 * folders whose class matches, then updates the cached root and deletes cached folders that
 * vanished remotely or repeat a remote id. It then visits the remaining remote folders in order of
 * path length and links each cached folder to its parent's cache id, saving only when a link was
 * made. Subclasses supply the root, folder classes, property set and every cache read and write.
 * All work runs synchronously and an already completed task is returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Exchange.Helpers;

namespace OfficeSuite.Organizer.Exchange.Synchronization
{
    internal abstract class ExchangeFolderHierarchySynchronizer<TFolder> : IFolderHierarchySynchronizer<TFolder>
        where TFolder : IHasRemoteId, IHasParentFolderId, IHasUid, IHasLocal
    {
        private readonly IFolderStructure folderStructure;
        private readonly ExchangeService exchangeService;
        protected readonly ILogger logger;

        protected abstract WellKnownFolderName RootWellKnownFolderName { get; }
        protected abstract string[] FolderClassNames { get; }

        public ExchangeFolderHierarchySynchronizer(
            IFolderStructure folderStructure,
            ExchangeService exchangeService,
            ILogger logger)
        {
            this.folderStructure = folderStructure;
            this.exchangeService = exchangeService;
            this.logger = logger;
        }

        /// <summary>
        /// Deletes a non-local cached folder whose remote id is missing from uniqueIds, and any
        /// cached folder whose non-empty remote id was already seen earlier in the list. The first
        /// holder of a remote id is kept. Each deleted folder brings along all its cached
        /// descendants.
        /// </summary>
        private void Delete(List<string> uniqueIds)
        {
            var cacheFolders = GetAllFolders();

            var existingRemoteIds = new HashSet<string>();
            var toDelete = new List<TFolder>();
            foreach (TFolder folder in cacheFolders)
            {
                if (folder.RemoteId != null && !folder.Local && !uniqueIds.Contains(folder.RemoteId))
                {
                    toDelete.Add(folder);
                    toDelete.AddRange(FindSubfoldersRecursive(folder.Id, cacheFolders).AsEnumerable());
                }
                else
                {
                    // Local folders and still-present remote folders reach this branch, so their
                    // ids also count when later duplicates are detected.
                    if (!string.IsNullOrEmpty(folder.RemoteId))
                    {
                        if (existingRemoteIds.Contains(folder.RemoteId))
                        {
                            toDelete.Add(folder);
                            toDelete.AddRange(FindSubfoldersRecursive(folder.Id, cacheFolders).AsEnumerable());
                        }
                        else
                        {
                            existingRemoteIds.Add(folder.RemoteId);
                        }
                    }
                }
            }

            DeleteFolders(toDelete);
        }

        /// <summary>
        /// The cache must be pruned before parents are linked. Otherwise GetFolder could resolve a
        /// parent to a stale or duplicate entry.
        /// </summary>
        public Task SynchronizeAsync(CancellationToken gracefulToken, CancellationToken shutdownToken)
        {
            folderStructure.EnsureLocalFolders();

            (Folder remoteRootFolder, IReadOnlyList<Folder> remoteFolders) = GetRemoteFolders(exchangeService, gracefulToken);
            UpdateRootFolder(remoteRootFolder);
            var pendingToDelete = remoteFolders.Select(x => x.Id.UniqueId).ToList();
            Delete(pendingToDelete);

            // Shorter paths come first, so a folder with a 5-character path is handled before one
            // with a 14-character path. This lets a parent be processed before its deeper folders.
            foreach (var folderPair in BuildPathToFolderList(remoteFolders).OrderBy(path => path.Key.Length))
            {
                Folder remoteFolder = folderPair.Value;
                TFolder cacheFolder = GetCacheFolder(remoteFolder);

                // A folder whose parent cannot be resolved in the cache is not saved here.
                bool shouldSave = TryAssignParent(remoteRootFolder, remoteFolder, remoteFolders, cacheFolder);
                if (shouldSave)
                {
                    SaveChanges(cacheFolder);
                }
            }

            folderStructure.EnsureSpecialFolders();
            return Task.CompletedTask;
        }

        protected abstract PropertySet GetPropertySet();

        protected abstract void DeleteFolders(IReadOnlyList<TFolder> folders);

        protected abstract IReadOnlyList<TFolder> GetAllFolders();

        /// <summary>
        /// The default is true only when the parent is absent from the filtered list and the parent
        /// id is the root's id. Subclasses may widen this test.
        /// </summary>
        protected virtual bool IsChildOfRoot(Folder remoteFolder, Folder remoteParentFolder,
            Folder remoteRootFolder)
        {
            return remoteParentFolder == null && remoteFolder.ParentFolderId.UniqueId == remoteRootFolder.Id.UniqueId;
        }

        private bool TryAssignParent(Folder remoteRootFolder, Folder remoteFolder, IReadOnlyList<Folder> remoteFolders,
            TFolder cacheFolder)
        {
            bool result = false;

            // SingleOrDefault throws if two remote folders share the parent's id. It returns null
            // when the parent was filtered out or is the root.
            var parentFolderFound = remoteFolders.SingleOrDefault(f => f.Id.UniqueId == remoteFolder.ParentFolderId.UniqueId);
            if (IsChildOfRoot(remoteFolder, parentFolderFound, remoteRootFolder))
            {
                parentFolderFound = remoteRootFolder;
            }

            // When no parent is found, the folder is only logged and false is returned.
            if (parentFolderFound != null)
            {
                TFolder? parentCacheFolder = default;
                if (parentFolderFound.Id.UniqueId == remoteRootFolder.Id.UniqueId)
                {
                    parentCacheFolder = GetRootFolder();
                }
                else
                {
                    parentCacheFolder = GetFolder(parentFolderFound.Id.UniqueId);
                }

                if (parentCacheFolder != null)
                {
                    cacheFolder.ParentFolderId = parentCacheFolder.Id;
                    result = true;
                }
            }
            else
            {
                logger.LogInfo($"Unrecognized parent folder id: {remoteFolder.ParentFolderId.UniqueId}");
            }

            return result;
        }

        protected abstract TFolder GetRootFolder();

        protected abstract TFolder GetFolder(string uniqueId);

        protected abstract void SaveChanges(TFolder cacheFolder);

        protected abstract TFolder GetCacheFolder(Folder remoteFolder);

        /// <summary>
        /// SyncFolderHierarchy is called with a null sync state, so it returns the whole hierarchy
        /// below the root each time rather than changes since a previous call.
        /// </summary>
        protected virtual (Folder remoteRootFolder, IReadOnlyList<Folder> remoteFolders) GetRemoteFolders(
            ExchangeService exchangeService, CancellationToken cancellationToken)
        {
            var remoteFolders = new List<Folder>();
            Folder remoteRootFolder = Folder.Bind(exchangeService, RootWellKnownFolderName, cancellationToken);
            ChangeCollection<FolderChange> folders =
                exchangeService.SyncFolderHierarchy(remoteRootFolder?.Id, GetPropertySet(), syncState: null,
                    cancellationToken: cancellationToken);

            // The excluded set holds every folder whose class fails FilterFolder, not the ones
            // that pass.
            var excludedRemoteFolderIds = folders
                .Where(x => !FilterFolder(x.Folder))
                .Select(x => x.Folder.Id.UniqueId)
                .ToHashSet();

            foreach (var folder in folders)
            {
                // Only a folder itself and its direct parent are checked. For example, if B fails
                // the class test, its child C is dropped. However, a grandchild D whose parent C
                // passed would still be kept.
                if (!excludedRemoteFolderIds.Contains(folder.Folder.Id.UniqueId) &&
                    !excludedRemoteFolderIds.Contains(folder.Folder.ParentFolderId.UniqueId))
                {
                    remoteFolders.Add(folder.Folder);
                }
            }

            return (remoteRootFolder, remoteFolders);
        }

        /// <summary>
        /// Matching is by prefix, so a class name "IPF.Note" also accepts "IPF.Note.Custom". A
        /// folder with a null class never matches.
        /// </summary>
        protected virtual bool FilterFolder(Folder folder)
        {
            bool result = false;
            for (int i = 0; i < FolderClassNames.Length; i++)
            {
                if (folder.FolderClass?.StartsWith(FolderClassNames[i]) == true)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        private List<KeyValuePair<string, Folder>> BuildPathToFolderList(IReadOnlyList<Folder> folders)
        {
            var pathToFolder = new List<KeyValuePair<string, Folder>>();
            foreach (Folder folder in folders)
            {
                var remotePath = folder.GetRemotePath();

                // Sync Issues folders cause issues and they are of no importance to the end user
                // the subfolders are Conflicts, Local Failures, and Server Failures
                if (!remotePath.StartsWith("Sync Issues"))
                {
                    pathToFolder.Add(new KeyValuePair<string, Folder>(remotePath, folder));
                }
            }

            return pathToFolder;
        }

        /// <summary>
        /// Walks depth-first. For a parent 1 with children 2 and 3, where 2 has a child 4, the
        /// result is 2, 4, 3. Each level rescans the whole folders list.
        /// </summary>
        protected List<TFolder> FindSubfoldersRecursive(ulong folderId, IReadOnlyList<TFolder> folders)
        {
            var subfolders = new List<TFolder>();
            foreach (TFolder subfolder in folders.Where(f => f.ParentFolderId == folderId))
            {
                subfolders.Add(subfolder);
                foreach (TFolder subSubfolder in FindSubfoldersRecursive(subfolder.Id, folders))
                {
                    subfolders.Add(subSubfolder);
                }
            }

            return subfolders;
        }

        /// <summary>
        /// Called before deletion and parent linking, so the cached root is current when
        /// GetRootFolder is used.
        /// </summary>
        protected abstract void UpdateRootFolder(Folder remoteRootFolder);
    }
}

/*
 * Keeps a local table of cloud directories in step with the server and manages the selective-sync
 * table that records which directories are chosen. UpdateCloudDirectories walks the server tree
 * from the top level and compares each server listing with the stored rows under the same parent
 * key. Stored rows missing on the server are deleted, unseen folders are inserted, and changed or
 * new folders are visited recursively. Each change is written to the cloud directory repository
 * and announced through the CloudDirectory events, so listeners can follow the walk as it runs.
 */
using Synchronizer.Core.EventArguments;
using Synchronizer.Core.Threading;
using Synchronizer.Drive;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using TaskExt = System.Threading.Tasks.Task;

namespace Synchronizer.Core.SelectiveSync
{
    public class SelectiveSyncService : ISelectiveSyncService
    {
        /// <summary>
        /// Requested page size for every listing call; a level is fetched in as many requests as it
        /// takes for the server to report its last page.
        /// </summary>
        private const int ChunkSize = 50;
        private readonly ISelectiveSyncRepository selectiveSyncRepository;
        private readonly ICloudDirectoryRepository cloudDirectoryRepository;
        private readonly OfficeSuite.BrivoVia.Contracts.IFiles brivoVia;
        private readonly SyncTaskRunner syncTaskRunner;
        private readonly CancellationTokenSource cancellationTokenSource;

        public SelectiveSyncService(ISelectiveSyncRepository selectiveSyncRepository, ICloudDirectoryRepository cloudDirectoryRepository, OfficeSuite.BrivoVia.Contracts.IFiles brivoVia, SyncTaskRunner syncTaskRunner)
        {
            this.selectiveSyncRepository = selectiveSyncRepository;
            this.cloudDirectoryRepository = cloudDirectoryRepository;
            this.brivoVia = brivoVia;
            this.syncTaskRunner = syncTaskRunner;
            this.cancellationTokenSource = new CancellationTokenSource();
        }

        #region Events
        public event EventHandler<CloudDirectoryNewArgs> CloudDirectoryNew;
        public event EventHandler<CloudDirectoryRenamedArgs> CloudDirectoryRenamed;
        public event EventHandler<CloudDirectorySizeChangedArgs> CloudDirectorySizeChanged;
        public event EventHandler<CloudDirectoryDeletedArgs> CloudDirectoryDeleted;
        public event EventHandler<CloudDirectoryUpToDateArgs> CloudDirectoryUpToDate;
        public event EventHandler SelectiveSyncChanges;
        #endregion

        public IEnumerable<SelectiveSyncDirectory> GetSelectiveSyncDirectories()
        {
            return selectiveSyncRepository.GetSelectiveSyncDirectories();
        }

        public IEnumerable<CloudDirectory> GetCloudDirectories()
        {
            return cloudDirectoryRepository.GetCloudDirectories();
        }

        /// <summary>
        /// Reads the stored directory table once and starts the walk at the top level with no
        /// parent; that one snapshot is reused at every depth, so rows inserted during the walk are
        /// never in it.
        /// </summary>
        public async TaskExt UpdateCloudDirectories(MSUser user)
        {
            IReadOnlyList<CloudDirectory> cloudDirectories = cloudDirectoryRepository.GetCloudDirectories();
            await UpdateCloudDirectoriesCore(null, null, cloudDirectories, user);
        }

        /// <summary>
        /// Applies the selection flags, then deletes the removed keys, and only then queues
        /// SelectiveSyncChanges on the sync task runner instead of raising it here, so listeners
        /// see both writes.
        /// </summary>
        public void SaveSelectiveSyncDirectories(Dictionary<string, bool> selectedByKeys, IEnumerable<string> deletedKeys)
        {
            selectiveSyncRepository.SetSelectiveSyncSelected(selectedByKeys);
            selectiveSyncRepository.Delete(deletedKeys);
            syncTaskRunner.Post(OnSelectiveSyncChanges);
        }

        /// <summary>
        /// This function deletes selected row (for SelectedInSelectiveSync) from selectivesync table
        /// Symlinks don't have a corresponding folder in clouddirectory table in order to show all the folders inside them.
        /// Therefore, the key can't be found in clouddirectory table.
        /// </summary>
        /// <param name="key"></param>
        public void DeleteSelectedSelectiveSyncDirectory(string key)
        {
            selectiveSyncRepository.DeleteSelected(key);
        }

        /// <summary>
        /// Replaces both tables wholesale: each is emptied first, so a null collection leaves its
        /// table empty rather than keeping the old rows.
        /// </summary>
        public void StoreCloudAndSelectiveSyncDirectories(IEnumerable<CloudDirectory> cloudDirectories, IEnumerable<SelectiveSyncDirectory> selectiveSyncDirectories)
        {
            cloudDirectoryRepository.DeleteAll();
            selectiveSyncRepository.DeleteAll();

            if (cloudDirectories != null)
            {
                cloudDirectoryRepository.InsertBatch(cloudDirectories);
            }

            if (selectiveSyncDirectories != null)
            {
                selectiveSyncRepository.InsertBatch(selectiveSyncDirectories);
            }
        }

        public void Clear()
        {
            cloudDirectoryRepository.DeleteAll();
            selectiveSyncRepository.DeleteAll();
        }

        #region Protected Methods
        protected virtual void OnCloudDirectoryNew(CloudDirectoryNewArgs args)
        {
            CloudDirectoryNew?.Invoke(this, args);
        }

        protected virtual void OnCloudDirectoryRenamed(CloudDirectoryRenamedArgs args)
        {
            CloudDirectoryRenamed?.Invoke(this, args);
        }
        protected virtual void OnCloudDirectorySizeChanged(CloudDirectorySizeChangedArgs args)
        {
            CloudDirectorySizeChanged?.Invoke(this, args);
        }

        protected virtual void OnCloudDirectoryDeleted(CloudDirectoryDeletedArgs args)
        {
            CloudDirectoryDeleted?.Invoke(this, args);
        }

        protected virtual void OnCloudDirectoryUpToDate(CloudDirectoryUpToDateArgs args)
        {
            CloudDirectoryUpToDate?.Invoke(this, args);
        }

        protected virtual void OnSelectiveSyncChanges()
        {
            SelectiveSyncChanges?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Reconciles one directory level and recurses. cloudDir and fileResult are both null for
        /// the top level and both set for deeper calls, where fileResult is the server entry for
        /// cloudDir. The listing fetched for parentKey drives deletions, inserts and which children
        /// to visit next.
        /// </summary>
        private async TaskExt UpdateCloudDirectoriesCore(CloudDirectory cloudDir, OfficeSuite.BrivoVia.Data.FileResult fileResult, IEnumerable<CloudDirectory> cloudDirectoriesList, MSUser user)
        {
            var parentKey = cloudDir?.Key;

            var brivoViaResult = await GetDirectories(user, parentKey, cancellationTokenSource.Token);
            if (cloudDir != null)
            {
                // Name and direct file size are refreshed before the children are handled, so
                // those events fire ahead of any child events.
                UpdateCloudDirNameAndSize(cloudDir, fileResult, brivoViaResult);
            }
            // Stored children of this level, taken from the snapshot; for a folder inserted during
            // this walk the list is empty, so every server child under it is treated as new.
            var driveDirectories = cloudDirectoriesList.Where(x => x.ParentKey == parentKey).ToList();
            var intersectDirectories = new Dictionary<CloudDirectory, OfficeSuite.BrivoVia.Data.FileResult>();

            foreach (var dir in driveDirectories)
            {
                var driveDir = brivoViaResult.ServerFiles.FirstOrDefault(x => x.Key == dir.Key);
                // Listeners are told of a vanished child before its row is removed, and that child
                // is not visited further.
                if (driveDir == null)
                {
                    OnCloudDirectoryDeleted(new CloudDirectoryDeletedArgs(dir.Key));
                    cloudDirectoryRepository.Delete(dir.Key);
                    continue;
                }

                // An unchanged server write timestamp means the child is reported up to date and
                // not listed again; any difference, including a null stored value, queues it for a
                // visit.
                if (dir.WriteOperationTimestamp != driveDir.WriteOpTimestamp)
                {
                    intersectDirectories.Add(dir, driveDir);
                }
                else
                {
                    OnCloudDirectoryUpToDate(new CloudDirectoryUpToDateArgs(dir.Key, driveDir.WriteOpTimestamp));
                }
            }

            foreach (var childFileResult in brivoViaResult.ServerFiles)
            {
                // first folder level? server dir not found in drive
                if (!driveDirectories.Any(x => x.Key == childFileResult.Key))
                {
                    // New folders are stored with null Size and timestamp, so their later visit
                    // always raises a size event and, unless the server timestamp is also null,
                    // saves the real timestamp once their children are done.
                    var cloudDirName = NameCleaner.Clean(childFileResult.Name);
                    var newCloudDirectory = new CloudDirectory
                    {
                        Key = childFileResult.Key,
                        Name = cloudDirName,
                        ParentKey = childFileResult.Parent?.Key,
                        Size = null,
                        WriteOperationTimestamp = null
                    };
                    cloudDirectoryRepository.InsertOrReplace(newCloudDirectory);
                    OnCloudDirectoryNew(new CloudDirectoryNewArgs(newCloudDirectory.Key, cloudDirName, newCloudDirectory.Size, newCloudDirectory.ParentKey, childFileResult.WriteOpTimestamp));
                    intersectDirectories.Add(newCloudDirectory, childFileResult);
                }
            }

            if (cloudDir == null)
            {
                // At the top level a key-less up-to-date event marks the first level as
                // reconciled, raised before any descent.
                OnCloudDirectoryUpToDate(new CloudDirectoryUpToDateArgs(null, null));
            }

            // Children are visited one at a time, depth first: each await covers the child's whole
            // subtree before the next child starts.
            foreach (var dir in intersectDirectories)
                await UpdateCloudDirectoriesCore(dir.Key, dir.Value, cloudDirectoriesList, user);

            if (cloudDir != null)
            {
                // The folder's own timestamp is saved only after all its children returned, so if
                // the walk throws partway the old value stays and the next pass visits this folder
                // again.
                if (cloudDir.WriteOperationTimestamp != fileResult.WriteOpTimestamp)
                {
                    cloudDir.WriteOperationTimestamp = fileResult.WriteOpTimestamp;
                    cloudDirectoryRepository.InsertOrReplace(cloudDir);
                }
                OnCloudDirectoryUpToDate(new CloudDirectoryUpToDateArgs(cloudDir.Key, fileResult.WriteOpTimestamp));
            }
        }

        /// <summary>
        /// Compares the cleaned server name and the direct file size with the row, raises one event
        /// per change, and writes the row once even when both changed.
        /// </summary>
        private void UpdateCloudDirNameAndSize(CloudDirectory dir, OfficeSuite.BrivoVia.Data.FileResult fileResult, (IReadOnlyList<OfficeSuite.BrivoVia.Data.FileResult> ServerFiles, long FilesSize) brivoViaResult)
        {
            bool updateDirDatabase = false;
            var cloudDirName = NameCleaner.Clean(fileResult.Name);
            if (dir.Name != cloudDirName)
            {
                dir.Name = cloudDirName;
                updateDirDatabase = true;
                OnCloudDirectoryRenamed(new CloudDirectoryRenamedArgs(dir.Key, cloudDirName));
            }

            // For example, a folder holding files of 10 and 20 bytes plus one subfolder gets Size
            // 30; the subfolder's contents are not counted.
            if (dir.Size != brivoViaResult.FilesSize)
            {
                dir.Size = brivoViaResult.FilesSize;
                updateDirDatabase = true;
                OnCloudDirectorySizeChanged(new CloudDirectorySizeChangedArgs(dir.Key, dir.Size));
            }

            if (updateDirDatabase)
            {
                cloudDirectoryRepository.InsertOrReplace(dir);
            }
        }

        /// <summary>
        /// Get all files at a specific directory recursively and the size of all
        /// files at that directory
        /// </summary>
        /// <param name="user"></param>
        /// <param name="parentKey"></param>
        /// <returns></returns>
        private async Task<(IReadOnlyList<OfficeSuite.BrivoVia.Data.FileResult> ServerFiles, long FilesSize)> GetDirectories(MSUser user, string parentKey, CancellationToken cancellationToken = default)
        {
            // A null cursor requests the first page; each later request passes the cursor returned
            // with the previous page.
            var options = new OfficeSuite.BrivoVia.Data.ListOptions()
            {
                Cursor = null,
                Size = ChunkSize
            };
            long filesSize = 0;
            List<OfficeSuite.BrivoVia.Data.FileResult> allDirs = new List<OfficeSuite.BrivoVia.Data.FileResult>();
            OfficeSuite.BrivoVia.Data.Pager<OfficeSuite.BrivoVia.Data.FileResult> remoteDirs;
            do
            {
                var file = new OfficeSuite.BrivoVia.Data.FileId
                {
                    Account = user.Account,
                    Key = parentKey
                };

                // The top level is listed by ListDirectories with a FileId built from the account,
                // deeper levels by FilesList with explicit page size and cursor.
                if (parentKey == null) // first level workaround
                {
                    remoteDirs = await brivoVia.ListDirectories(user.Account, user.Token, file, options, cancellationToken);
                }
                else
                {
                    remoteDirs = await brivoVia.FilesList(user.Account, user.Token, user.Account, parentKey, options.Size, options.Cursor, cancellationToken);
                }
                // Cancellation is checked after each page arrives, so a cancelled walk stops
                // before that page is used.
                cancellationToken.ThrowIfCancellationRequested();
                allDirs.AddRange(remoteDirs.Items.Where(x => x.IsDirectory));
                filesSize += remoteDirs.Items.Where(x=>!x.IsDirectory).Sum(x => x.Size);
                options.Cursor = remoteDirs.Cursor;
            }
            while (!remoteDirs.IsLastPageReached());

            return (allDirs, filesSize);
        }
        #endregion
    }
}

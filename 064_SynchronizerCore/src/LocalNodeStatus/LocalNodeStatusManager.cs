/*
 * Keeps a sync status per relative path in the status storage. Each ancestor record also holds a
 * count of descendants in status Other, so the combined status from GetStatusWithChildren reflects
 * syncing children. Every set or delete goes through SetStatusCore or DeleteStatusCore. These add
 * one to or take one from ancestor counts when a path enters or leaves Other. They refresh the
 * shell item of any path whose combined status changed. Paths are relative to syncUser.RootPath,
 * and ancestor paths are lowercased before their counts change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synchronizer.Core.Synchronization;
using Synchronizer.FileSystem;
using Synchronizer.Storage;
using Synchronizer.Storage.Enumerations;

namespace Synchronizer.Core.LocalNodeStatus
{
    public class LocalNodeStatusManager : ILocalNodeStatusManager
    {
        private readonly ILocalNodeStatusStorage localNodeStatusStorage;
        private readonly IFileSystemFacade fileSystemFacade;
        private readonly ISyncUser syncUser;

        public LocalNodeStatusManager(
            ILocalNodeStatusStorage localNodeStatusStorage,
            IFileSystemFacade fileSystemFacade,
            ISyncUser syncUser)
        {
            this.localNodeStatusStorage = localNodeStatusStorage;
            this.fileSystemFacade = fileSystemFacade;
            this.syncUser = syncUser;
        }

        /// <summary>
        /// Returns the timestamp the storage gives back from SetStatus.
        /// </summary>
        public DateTime SetStatusAndNotifyShell(string path, Status newStatus)
        {
            ThrowIfNull(path);
            return this.SetStatusCore(path, newStatus, true);
        }

        public void SetStatusForRenameAndNotifyShell(Status newStatus, string oldPath, string newPath)
        {
            ThrowIfNull(oldPath);
            ThrowIfNull(newPath);

            // The trailing separator limits the prefix replacement to descendants, so renaming a\b
            // does not touch a sibling such as a\bc. The result is put in a list because it is
            // enumerated twice below.
            string strOldPath = oldPath + Path.DirectorySeparatorChar;
            string strNewPath = newPath + Path.DirectorySeparatorChar;
            IEnumerable<string> replacedPaths = this.localNodeStatusStorage.ReplacePath(strOldPath, strNewPath).ToList();

            // Deleting the old record first takes it out of its old ancestors' counts if it was
            // Other. Setting the new path then counts it under the new ancestors.
            this.DeleteStatus(oldPath);
            this.SetStatusCore(newPath, newStatus, true);

            // The moved descendants in status Other are counted again on the new folder record.
            int syncingChildren = replacedPaths.Count(p => this.localNodeStatusStorage.GetStatus(p) == Status.Other);
            // The count is added only when it is non-zero and the new path has a combined status;
            // the path is lowercased to match the ancestor keys used by
            // ChangeAllParentsSyncingChildrenCount.
            if (syncingChildren != 0 && this.localNodeStatusStorage.GetStatusWithChildren(newPath) != Status.None)
            {
                this.localNodeStatusStorage.ChangeSyncingChildrenCount(newPath.ToLower(), syncingChildren);
            }

            // Every moved path gets a shell refresh, whether or not its own status changed.
            foreach (string path in replacedPaths)
            {
                this.UpdateShellItem(path);
            }
        }

        public Status GetStatus(string path)
        {
            ThrowIfNull(path);
            return this.localNodeStatusStorage.GetStatus(path);
        }

        public void SetDateModifiedBySynchronizer(string path, DateTime? dateTime)
        {
            ThrowIfNull(path);

            this.localNodeStatusStorage.SetDateModifiedBySynchronizer(path, dateTime);
        }

        public DateTime? GetLastStatusChangedDate(string path)
        {
            ThrowIfNull(path);
            return this.localNodeStatusStorage.GetLastStatusChangedDate(path);
        }

        public IEnumerable<string> GetAllPaths()
        {
            return this.localNodeStatusStorage.GetAllPaths();
        }

        public void DeleteStatus(string path)
        {
            ThrowIfNull(path);
            this.DeleteStatusCore(path);
        }

        public void DeleteStatusRecursive(string path)
        {
            ThrowIfNull(path);
            // Lowercased and ending in a separator, so only true descendants match the prefix.
            string pathStart = path.ToLower() + Path.DirectorySeparatorChar;

            var pathsToDelete = this.localNodeStatusStorage.GetAllPaths()
                .Where(x => x.StartsWith(pathStart))
                .ToList();

            // Descendants are removed before the path itself, each through DeleteStatusCore, so
            // any Other entries take one off their ancestors' counts.
            foreach (string pathToDelete in pathsToDelete)
            {
                this.DeleteStatusCore(pathToDelete);
            }

            this.DeleteStatusCore(path);
        }

        public void DeleteAllStatusesAndNotify()
        {
            // Paths are captured before DeleteAll so their shell items can still be refreshed
            // afterwards; no counts are adjusted since every record is gone.
            List<string> deletedPaths = this.localNodeStatusStorage.GetAllPaths().ToList();
            this.localNodeStatusStorage.DeleteAll();

            foreach (string path in deletedPaths)
            {
                this.UpdateShellItem(path);
            }
        }

        /// <summary>
        /// Same counting as SetStatusAndNotifyShell, but no null check and no refresh of the path's
        /// own shell item; ancestors whose combined status flips are still refreshed.
        /// </summary>
        public void SetStatus(string relativePath, Status newStatus)
        {
            this.SetStatusCore(relativePath, newStatus, false);
        }

        public DateTime? GetDateModifiedBySynchronizer(string path)
        {
            return this.localNodeStatusStorage.GetDateModifiedBySynchronizer(path);
        }

        public void DeleteAll()
        {
            // Unlike DeleteAllStatusesAndNotify, this clears storage without refreshing any shell
            // item.
            localNodeStatusStorage.DeleteAll();
        }

        private static void ThrowIfNull(string parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(parameter);
            }
        }

        private DateTime SetStatusCore(string path, Status newStatus, bool notifyShell)
        {
            // When the status does not change, it is written again only to get a fresh timestamp,
            // and no counts or shell items change.
            Status oldStatus = this.localNodeStatusStorage.GetStatus(path);
            if (oldStatus == newStatus)
            {
                return this.localNodeStatusStorage.SetStatus(path, newStatus);
            }

            // The combined status is read before and after the change to decide whether this
            // path's shell item needs refreshing.
            Status oldAncestorStatus = this.localNodeStatusStorage.GetStatusWithChildren(path);
            var dateTime = this.localNodeStatusStorage.SetStatus(path, newStatus);

            if (oldStatus == Status.Other && newStatus != Status.Other)
            {
                this.ChangeAllParentsSyncingChildrenCount(path, -1);
            }
            else if (newStatus == Status.Other)
            {
                this.ChangeAllParentsSyncingChildrenCount(path, 1);
            }

            Status newAncestorStatus = this.localNodeStatusStorage.GetStatusWithChildren(path);
            if (notifyShell && oldAncestorStatus != newAncestorStatus)
            {
                this.UpdateShellItem(path);
            }

            return dateTime;
        }

        private void DeleteStatusCore(string path)
        {
            if (this.localNodeStatusStorage.GetStatus(path) == Status.Other)
            {
                this.ChangeAllParentsSyncingChildrenCount(path, -1);
            }

            this.localNodeStatusStorage.DeleteStatus(path);
        }

        private void ChangeAllParentsSyncingChildrenCount(string path, int delta)
        {
            path = path.ToLower();
            List<string> ancestorPaths = new List<string>();

            // For a\b\c.txt this yields a\b, then a, then the empty string. The empty string is
            // mapped to null to end the loop, so the root is included once.
            for (string p = Path.GetDirectoryName(path); p != null; p = p == string.Empty ? null : Path.GetDirectoryName(p))
            {
                ancestorPaths.Add(p);
            }

            foreach (string ancestorPath in ancestorPaths)
            {
                var currentStatus = this.localNodeStatusStorage.GetStatusWithChildren(ancestorPath);

                // Only ancestors that already have a combined status are counted. A shell refresh
                // happens only when the count change flips that ancestor's combined status.
                if (currentStatus != Status.None)
                {
                    this.localNodeStatusStorage.ChangeSyncingChildrenCount(ancestorPath, delta);

                    var newStatus = this.localNodeStatusStorage.GetStatusWithChildren(ancestorPath);
                    if (currentStatus != newStatus)
                    {
                        this.UpdateShellItem(ancestorPath);
                    }
                }
            }
        }


        private void UpdateShellItem(string relativePath)
        {
            // The shell needs an absolute path, so the relative path is joined to the sync root.
            string path = Path.Combine(this.syncUser.RootPath, relativePath);
            fileSystemFacade.UpdateShellItem(path);
        }
    }
}

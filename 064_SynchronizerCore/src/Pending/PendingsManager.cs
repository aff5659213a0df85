/*
 * Records local paths the synchronizer could not process, each with a reason, and answers queries
 * about them for the sync loop. Access-denied pendings are reported as paths, as cloud keys to
 * refresh, and as local index node numbers. Those flagged IsErrorResolved can be checked and
 * deleted with one shared predicate. AddToPendingUpload inserts a new pending or reopens a
 * resolved one. ProcessLocalAccessToParentDirDenied walks down from the root to find the first
 * directory it cannot list. Most remaining members pass straight through to the pending node
 * repository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synchronizer.Core.Data;
using Synchronizer.Core.Enums;
using Synchronizer.Core.Synchronization;
using Synchronizer.Core.Synchronization.CloudFileApi;
using Synchronizer.FileSystem;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace Synchronizer.Core.Pending
{
    public class PendingsManager : IPendingsManager
    {
        private readonly IFileSystemFacade fileSystemFacade;
        private readonly ISyncUser syncUser;
        private readonly IPendingNodeRepository pendingNodeRepository;
        private readonly ILogger logger;

        public PendingsManager(IPendingNodeRepository pendingNodeRepository,
            ICloudFilesApi cloudFilesApi,
            IFileSystemFacade fileSystemFacade,
            ISyncUser syncUser,
            ILogger logger)
        {
            this.pendingNodeRepository = pendingNodeRepository;
            this.fileSystemFacade = fileSystemFacade;
            this.syncUser = syncUser;
            this.logger = logger;
        }

        /// <summary>
        /// Full-control-denied paths come first, then list-directory-denied ones; a path found by
        /// both queries appears twice with different access values.
        /// </summary>
        public IEnumerable<AccessDeniedPath> GetUnresolvedPendingAccessDeniedPaths()
        {
            var accessDeniedPaths = new List<AccessDeniedPath>();
            var unresolvedPaths = this.pendingNodeRepository.GetAllUnresolvedFullAccessDeniedPaths();
            accessDeniedPaths.AddRange(unresolvedPaths.Select(x => new AccessDeniedPath(x, Access.FullControlDenied)));

            var listDirPaths = this.pendingNodeRepository.GetAllUnresolvedListDirectoryAccessDeniedPaths();
            accessDeniedPaths.AddRange(listDirPaths.Select(x => new AccessDeniedPath(x, Access.ListDirectoryDenied)));

            return accessDeniedPaths;
        }

        public void CollectCloudKeysForAccessDenied(
            HashSet<string> cloudNodesToRefresh,
            HashSet<string> cloudNodeParentsToRefresh)
        {
            // Only resolved nodes that have a cloud key are collected.
            var unresolvedNodes = this.pendingNodeRepository.GetAccessDeniedPendingLocalNodes()
                .Where(x => x.IsErrorResolved && x.SyncedCloudKey != null);

            foreach (var item in unresolvedNodes)
            {
                if (item.Reason == PendingLocalReason.AccessDeniedLocalFile)
                {
                    // A file only needs its own cloud node refreshed.
                    cloudNodesToRefresh.Add(item.SyncedCloudKey);
                }

                if (item.Reason == PendingLocalReason.AccessDeniedLocalDirectory)
                {
                    // A directory key goes into both sets, so the node and what lies under it are
                    // refreshed; the HashSets drop duplicates across calls.
                    cloudNodesToRefresh.Add(item.SyncedCloudKey);
                    cloudNodeParentsToRefresh.Add(item.SyncedCloudKey);
                }
            }
        }

        public bool HasResolvedAccessDeniedDirectories()
        {
            var accessDeniedNodes = this.pendingNodeRepository.GetAccessDeniedPendingLocalNodes();
            // Uses the same predicate as DeleteResolvedAccessDeniedPendings, so this check and the
            // delete always agree on which nodes count.
            var predicate = this.GetErrorResolvedAccessDeniedPredicate();
            return accessDeniedNodes.Any(predicate);
        }

        public void DeleteResolvedAccessDeniedPendings()
        {
            var accessDeniedNodes = this.pendingNodeRepository.GetAccessDeniedPendingLocalNodes();
            var predicate = this.GetErrorResolvedAccessDeniedPredicate();
            var errorResolved = accessDeniedNodes.Where(predicate).ToList();

            // The repository is not called when nothing matched.
            if (errorResolved.Count > 0)
            {
                this.pendingNodeRepository.DeletePendingLocalNodes(errorResolved);
            }
        }

        public PendingLocalNode AddPendingLocalNode(
            string localRelativePath,
            string cloudKey,
            ulong? localIndexNode,
            PendingLocalReason reason)
        {
            // New entries always require FullControl and start unresolved; the name is the last
            // segment of the relative path. InsertOrReplace lets this overwrite a matching
            // existing record.
            var node = new PendingLocalNode
            {
                LocalRelativePath = localRelativePath,
                Name = Path.GetFileName(localRelativePath),
                AccessRequired = PendingLocalAccess.FullControl,
                IsErrorResolved = false,
                SyncedCloudKey = cloudKey,
                LocalIndexNode = localIndexNode,
                Reason = reason,
            };

            this.pendingNodeRepository.InsertOrReplace(node);
            return node;
        }

        public IEnumerable<ulong> GetPendingAccessDeniedNodeIndexes()
        {
            // Iterator method: the repository is read only when the result is enumerated, and
            // again on each new enumeration.
            var all = this.pendingNodeRepository.GetAllPendingLocalNodes();
            foreach (var pending in all)
            {
                // Only file denials that need full control and carry an index node are yielded;
                // entries without an index are skipped silently.
                if (pending.Reason == PendingLocalReason.AccessDeniedLocalFile
                    && pending.AccessRequired == PendingLocalAccess.FullControl)
                {
                    if (pending.LocalIndexNode != null)
                    {
                        yield return pending.LocalIndexNode.Value;
                    }
                }
            }
        }

        public IEnumerable<ulong> GetPendingListDirDeniedNodeIndexes()
        {
            var all = this.pendingNodeRepository.GetAllPendingLocalNodes();
            foreach (var pending in all)
            {
                // Directory denials are yielded whatever their AccessRequired value, as long as
                // they have an index node.
                if (pending.Reason == PendingLocalReason.AccessDeniedLocalDirectory)
                {
                    if (pending.LocalIndexNode != null)
                    {
                        yield return pending.LocalIndexNode.Value;
                    }
                }
            }
        }

        public void ProcessLocalAccessToParentDirDenied(string relativePath, string nodeKey)
        {
            // Splits on backslash only. For a\b\c.txt the loop checks a, then a\b, and stops when
            // current equals the whole path, so the item itself is never probed.
            var splitted = relativePath.Split('\\');
            if (splitted.Length == 1)
            {
                // at sync root level there isn't any upper directory
                return;
            }

            // check until there's no directory restriction
            var index = 0;
            var current = splitted[index];
            while (current != relativePath)
            {
                var fullPath = Path.Combine(this.syncUser.RootPath, current);
                // The first ancestor that cannot be listed gets a pending cloud node named after
                // the item, for example c.txt under a\b; deeper ancestors are not checked.
                if (!this.CanListDirectory(fullPath))
                {
                    var name = Path.GetFileName(relativePath);
                    this.pendingNodeRepository.AddPendingCloudNodeForAccessDeniedParentDir(nodeKey, name, current);
                    break;
                }

                // The pre-increment moves to the next segment before appending it; the loop ends
                // once all segments are joined back into relativePath.
                current = Path.Combine(current, splitted[++index]);
            }
        }

        public void AddToPendingUpload(string localFullPath, ulong indexNode, string syncedCloudKey,
            PendingLocalReason reason)
        {
            string relativePath = this.syncUser.GetRelativePath(localFullPath);
            // The existing pending is looked up by relative path to decide between insert, reopen
            // or leave alone.
            PendingLocalNode pending = this.pendingNodeRepository.GetPendingLocalNode(relativePath);

            string localRelativePath = this.syncUser.GetRelativePath(localFullPath);

            if (pending == null)
            {
                // Unlike AddPendingLocalNode, a pending created here requires no access.
                pending = new PendingLocalNode
                {
                    Name = Path.GetFileName(localFullPath),
                    LocalRelativePath = localRelativePath,
                    LocalIndexNode = indexNode,
                    IsErrorResolved = false,
                    SyncedCloudKey = syncedCloudKey,
                    AccessRequired = PendingLocalAccess.None,
                    Reason = reason
                };

                this.pendingNodeRepository.Insert(pending);
                logger.LogInfo($"Added pending '{localFullPath}' Reason '{reason}'");
            }
            else if (pending.IsErrorResolved)
            {
                // A resolved pending is reopened with the new reason and index and no required
                // access; its SyncedCloudKey is kept. An unresolved pending is left as it is and
                // nothing is logged.
                pending.IsErrorResolved = false;
                pending.Reason = reason;
                pending.LocalIndexNode = indexNode;
                pending.AccessRequired = PendingLocalAccess.None;

                pendingNodeRepository.Update(pending);
                logger.LogInfo($"Updated pending '{localFullPath}' Reason '{reason}'");
            }
        }

        public IEnumerable<PendingLocalNode> GetPendingLocalNodesWithReason(PendingLocalReason reason)
        {
            return this.pendingNodeRepository.GetPendingLocalNodesWithReason(reason);
        }

        public IEnumerable<PendingCloudNode> GetPendingCloudNodesWithReason(PendingCloudReason reason)
        {
            return this.pendingNodeRepository.GetPendingCloudNodesWithReason(reason);
        }

        public void SetLockedNodesErrorResolved(string localRelativePath)
        {
            this.pendingNodeRepository.SetLockedNodesErrorResolved(localRelativePath);
        }

        public void Update(PendingLocalNode entity)
        {
            this.pendingNodeRepository.Update(entity);
        }

        public void Update(PendingCloudNode entity)
        {
            this.pendingNodeRepository.Update(entity);
        }

        public bool DeletePendingLocalNode(string localRelativePath)
        {
            return this.pendingNodeRepository.DeletePendingLocalNode(localRelativePath);
        }

        public IEnumerable<PendingLocalNode> GetAllPendingLocalNodes()
        {
            return this.pendingNodeRepository.GetAllPendingLocalNodes();
        }


        public IEnumerable<PendingCloudNode> GetAllPendingCloudNodes()
        {
            return this.pendingNodeRepository.GetAllPendingCloudNodes();
        }

        private Func<PendingLocalNode, bool> GetErrorResolvedAccessDeniedPredicate()
        {
            // Matches resolved nodes that either required full control or were denied as
            // directories.
            return x => x.IsErrorResolved &&
                        (x.AccessRequired == PendingLocalAccess.FullControl ||
                         x.Reason == PendingLocalReason.AccessDeniedLocalDirectory);
        }

        private bool CanListDirectory(string fullPath)
        {
            try
            {
                // A missing directory counts as not listable.
                if (this.fileSystemFacade.DirectoryExists(fullPath))
                {
                    // FirstOrDefault forces the enumeration to start, which is where a denied
                    // listing throws; the entry itself is discarded.
                    this.fileSystemFacade.EnumerateFiles(fullPath, "*.*").FirstOrDefault();
                    return true;
                }

                return false;
            }
            catch (UnauthorizedAccessException)
            {
                // Access and I/O errors while listing both mean the directory cannot be listed, so
                // they are reported as false instead of rethrown.
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}

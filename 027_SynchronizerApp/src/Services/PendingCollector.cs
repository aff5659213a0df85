/*
 * Builds the user-facing list of items still waiting to sync, from local and cloud pending nodes,
 * and compares two snapshots of pending nodes for changes. Collect leaves out local items locked
 * by the DraraTor module. It also hides cloud items at those locked paths and cloud items already
 * represented by a local pending. The remaining methods compare old and new collections, either by
 * the file-size-limit reason or by set equality through dedicated comparers.
 */
using System;
using QuareFen.Core.Contracts.Interfaces;
using SynchronizerApp.Comparers;
using Synchronizer.Core.Synchronization;
using Synchronizer.FileSystem;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SynchronizerApp.Services
{
    public class PendingCollector(ISyncUser syncUser, IFileSystemFacade fileSystem, ILogger logger) : IPendingCollector
    {
        public IList<Pending> Collect(IEnumerable<PendingLocalNode> localPendings,
            IEnumerable<PendingCloudNode> cloudPendings)
        {
            var pendings = new List<Pending>();

            // Relative paths of local items locked by the DraraTor module; cloud items at those
            // paths are hidden as well.
            var lockedByDraraTor = new HashSet<string>();

            foreach (var pendingLocal in localPendings)
            {
                // Local items without a relative path are neither listed nor checked for locks,
                // but they still count in the cloud pass below.
                if (pendingLocal.LocalRelativePath == null)
                {
                    continue;
                }

                var fullPath = Path.Combine(syncUser.RootPath, pendingLocal.LocalRelativePath);

                if (fileSystem.IsFileLockedByDraraTorModule(fullPath, logger.LogInfo))
                {
                    lockedByDraraTor.Add(pendingLocal.LocalRelativePath);
                    continue;
                }

                // Only the FileSizeLimitExceeded reason sets the flag; every other reason gives
                // false.
                bool limitFileSizeReached = pendingLocal.Reason == PendingLocalReason.FileSizeLimitExceeded;

                pendings.Add(new Pending(pendingLocal.Name, limitFileSizeReached));
            }

            foreach (var pendingCloudNode in cloudPendings)
            {
                // True when NotAccessibleLocalRelativePath is null. Example: take a cloud node
                // with path "a/b.txt" and a local pending whose SyncedCloudKey equals its
                // CloudNodeKey. Both tests are false, so the node is left out, because the local
                // pass already listed it. With no such local pending, the node is listed unless
                // "a/b.txt" was found locked.
                bool hasLocal = pendingCloudNode.NotAccessibleLocalRelativePath == null;

                // localPendings is enumerated again for each cloud node, so the caller must pass a
                // collection that can be enumerated more than once.
                bool isRelativePathConsumedInLocal =
                    !localPendings.Any(x => x.SyncedCloudKey == pendingCloudNode.CloudNodeKey);

                // A null path is never in the set, so nodes without a path pass this test.
                bool notLockedByDraraTor = !lockedByDraraTor.Contains(pendingCloudNode.NotAccessibleLocalRelativePath);

                if ((hasLocal || isRelativePathConsumedInLocal) && notLockedByDraraTor)
                {
                    pendings.Add(new Pending(pendingCloudNode.Name, false));
                }
            }

            return pendings;
        }

        public bool AnyFileSizeLimitExceeded(IEnumerable<PendingLocalNode> localPendings)
        {
            return localPendings.Any(c => c.Reason == PendingLocalReason.FileSizeLimitExceeded);
        }

        public bool HasNewlyAddedWithFileSizeLimitExceeded(IEnumerable<PendingLocalNode> oldPendings, IEnumerable<PendingLocalNode> newPendings)
        {
            // Where is lazy, so the old sequence is filtered again for each new pending checked
            // below.
            var oldLimitExceededPendings = oldPendings.Where(p => p.Reason == PendingLocalReason.FileSizeLimitExceeded);
            var newLimitExceededPendings = newPendings.Where(p => p.Reason == PendingLocalReason.FileSizeLimitExceeded);

            foreach (var newPending in newLimitExceededPendings)
            {
                // Matches on LocalRelativePath only, so only paths that newly hit the limit count.
                // Example: old {a} and new {a, b} give true; old {a, b} and new {a} give false.
                bool isNewlyAdded = !oldLimitExceededPendings.Any(oldPending =>
                    oldPending.LocalRelativePath == newPending.LocalRelativePath);

                if (isNewlyAdded)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasChangedPendings(IEnumerable<PendingLocalNode> oldLocalPendings,
            IEnumerable<PendingLocalNode> newLocalPendings)
        {
            var comparer = new PendingLocalComparer();

            // The set comparison ignores order and duplicates; which items count as equal is
            // defined entirely by PendingLocalComparer.
            var oldHash = oldLocalPendings.ToHashSet(comparer);
            var newHash = newLocalPendings.ToHashSet(comparer);

            return !oldHash.SetEquals(newHash);
        }

        public bool HasChangedPendings(IEnumerable<PendingCloudNode> oldCloudPendings,
            IEnumerable<PendingCloudNode> newCloudPendings)
        {
            var comparer = new PendingCloudComparer();

            // Same comparison for cloud nodes; equality here comes from PendingCloudComparer.
            var oldHash = oldCloudPendings.ToHashSet(comparer);
            var newHash = newCloudPendings.ToHashSet(comparer);

            return !oldHash.SetEquals(newHash);
        }
    }

    /// <summary>
    /// One display entry: an item name plus whether the file-size limit blocked it. Collect always
    /// passes false for cloud items.
    /// </summary>
    public class Pending
    {
        public Pending(string name, bool limitFileSizeReached)
        {
            Name = name;
            LimitFileSizeReached = limitFileSizeReached;
        }

        public string Name { get; }

        public bool LimitFileSizeReached { get; }
    }
}

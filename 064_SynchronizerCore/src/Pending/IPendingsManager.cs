/*
 * Contract for storing and querying pending local and cloud nodes, meaning items the sync has set
 * aside, filtered by reason. It also manages access-denied directories: it lists unresolved ones,
 * collects their cloud keys for refresh, checks for and deletes resolved ones, and returns index
 * nodes of entries that were denied access or directory listing.
 */
using Synchronizer.Core.Data;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using System.Collections.Generic;
using Synchronizer.Common;

namespace Synchronizer.Core.Pending
{
    public interface IPendingsManager
    {
        IEnumerable<AccessDeniedPath> GetUnresolvedPendingAccessDeniedPaths();

        /// <summary>
        /// Fills the two caller-supplied sets in place instead of returning new ones, and because
        /// they are HashSets, keys added twice appear only once.
        /// </summary>
        void CollectCloudKeysForAccessDenied(HashSet<string> cloudNodesToRefresh, HashSet<string> cloudNodeParentsToRefresh);
        bool HasResolvedAccessDeniedDirectories();

        void DeleteResolvedAccessDeniedPendings();

        PendingLocalNode AddPendingLocalNode(string localRelativePath, string cloudKey, ulong? localIndexNode,
           PendingLocalReason reason);

        IEnumerable<ulong> GetPendingAccessDeniedNodeIndexes();
        IEnumerable<ulong> GetPendingListDirDeniedNodeIndexes();
        void ProcessLocalAccessToParentDirDenied(string relativePath, string nodeKey);

        void AddToPendingUpload(string localFullPath, ulong indexNode, string syncedCloudKey, PendingLocalReason reason);
        IEnumerable<PendingLocalNode> GetPendingLocalNodesWithReason(PendingLocalReason reason);
        void SetLockedNodesErrorResolved(string localRelativePath);
        void Update(PendingLocalNode entity);

        IEnumerable<PendingCloudNode> GetPendingCloudNodesWithReason(PendingCloudReason reason);

        void Update(PendingCloudNode entity);
        bool DeletePendingLocalNode(string localRelativePath);
        IEnumerable<PendingLocalNode> GetAllPendingLocalNodes();
        IEnumerable<PendingCloudNode> GetAllPendingCloudNodes();
    }
}

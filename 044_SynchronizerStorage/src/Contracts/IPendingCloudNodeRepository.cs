/*
 * Contract for pending cloud nodes keyed by cloud key, with lookups by reason, by key and by an
 * inaccessible local relative path, plus insert, update and delete.
 */
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using System.Collections.Generic;

namespace Synchronizer.Storage.Contracts
{
    public interface IPendingCloudNodeRepository
    {
        IReadOnlyList<PendingCloudNode> GetPendingCloudNodesWithReason(PendingCloudReason reason);

        IReadOnlyList<PendingCloudNode> GetAllPendingCloudNodes();

        PendingCloudNode GetPendingCloudNode(string cloudKey);

        /// <summary>
        /// Matches on the path that PendingCloudNode stores in its NotAccessibleLocalRelativePath
        /// column.
        /// </summary>
        IReadOnlyList<PendingCloudNode> GetPendingCloudNodesWithNotAccessibleLocalRelativePath(
            string notAccessibleLocalRelativePath);

        IReadOnlyList<string> GetAllPendingCloudNodeKeys();

        void Insert(PendingCloudNode pendingCloudNode);

        void InsertOrReplace(PendingCloudNode pendingCloudNode);

        void Update(PendingCloudNode pendingCloudNode);

        /// <summary>
        /// Takes a reason as well as the key, unlike DeletePendingCloudNode, which takes the key
        /// alone.
        /// </summary>
        bool DeletePendingCloudNodeWithReason(string cloudKey, PendingCloudReason reason);

        bool DeletePendingCloudNode(string cloudKey);
    }
}

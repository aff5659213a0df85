/*
 * Contract for pending local nodes keyed by local relative path, the primary key of
 * PendingLocalNode, with lookup by reason or path, insert, update and delete.
 */
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using System.Collections.Generic;

namespace Synchronizer.Storage.Contracts
{
    public interface IPendingLocalNodeRepository
    {
        IReadOnlyList<PendingLocalNode> GetPendingLocalNodesWithReason(PendingLocalReason reason);

        IReadOnlyList<PendingLocalNode> GetAllPendingLocalNodes();

        PendingLocalNode GetPendingLocalNode(string localRelativePath);

        void Insert(PendingLocalNode pendingLocalNode);

        void InsertOrReplace(PendingLocalNode pendingLocalNode);

        void Update(PendingLocalNode pendingLocalNode);

        /// <summary>
        /// Takes a reason as well as the path, unlike DeletePendingLocalNode.
        /// </summary>
        bool DeletePendingLocalNodeWithReason(string localRelativePath, PendingLocalReason reason);

        bool DeletePendingLocalNode(string localRelativePath);
    }
}

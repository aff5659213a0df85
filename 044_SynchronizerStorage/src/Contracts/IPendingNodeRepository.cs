/*
 * Joins the cloud and local pending node contracts into one repository and adds its own counting,
 * name listing, clearing and access-denied path operations.
 */
using System.Collections.Generic;
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Contracts
{
    public interface IPendingNodeRepository : IPendingCloudNodeRepository, IPendingLocalNodeRepository
    {
        IReadOnlyList<string> GetAllPendingNodeNames();

        int GetNumberOfPendingNodes();

        void SetLockedNodesErrorResolved(string localRelativePath);

        void DeleteAll();

        IReadOnlyList<PendingLocalNode> GetAccessDeniedPendingLocalNodes();

        IReadOnlyList<string> GetAllUnresolvedFullAccessDeniedPaths();

        IReadOnlyList<string> GetAllUnresolvedListDirectoryAccessDeniedPaths();

        void DeletePendingLocalNodes(IEnumerable<PendingLocalNode> pendingLocalNodes);

        /// <summary>
        /// Takes the inaccessible parent path that PendingCloudNode stores in
        /// NotAccessibleLocalRelativePath.
        /// </summary>
        void AddPendingCloudNodeForAccessDeniedParentDir(string cloudKey, string name, string notAccessibleLocalRelativePath);
    }
}

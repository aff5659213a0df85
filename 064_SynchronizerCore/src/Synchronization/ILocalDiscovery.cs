/*
 * Contract for discovering local nodes, either all of them or only those given changes point to.
 * Both methods take the map of synced local nodes and return a discovery result.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Synchronizer.Core.Data;

namespace Synchronizer.Core.Synchronization
{
    public interface ILocalDiscovery
    {
        Task<LocalNodesDiscoveryResult> GetAllNodes(LocalNodesMap syncedLocalNodesMap, CancellationToken ct);

        Task<LocalNodesDiscoveryResult> GetNodesByChanges(IEnumerable<LocalChangeDiscovery> localChangeDiscoveries, LocalNodesMap syncedLocalNodesMap, CancellationToken ct);
    }
}

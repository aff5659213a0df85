/*
 * Bundles a local node map, a cloud node map and an index-node lookup of synced nodes. All three
 * start empty, so callers can fill them and pass them around together.
 */
using System.Collections.Generic;

using Synchronizer.Common;

namespace Synchronizer.Core.Data
{
    public class ProcessStoredTreeResult
    {
        public ProcessStoredTreeResult()
        {
            this.LocalMap = new LocalNodesMap();
            this.CloudMap = new CloudNodesMap();
            this.IndexMap = new Dictionary<ulong, SyncedNode>();
        }

        public LocalNodesMap LocalMap { get; }

        public CloudNodesMap CloudMap { get; }

        public Dictionary<ulong, SyncedNode> IndexMap { get; }
    }
}

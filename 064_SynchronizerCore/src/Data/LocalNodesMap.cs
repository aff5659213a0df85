/*
 * Three lookups of local nodes, keyed by index node, by local relative path and by cloud path.
 * Each starts empty and stays mutable for callers to fill.
 */
using System.Collections.Generic;

using Synchronizer.Common;

namespace Synchronizer.Core.Data
{
    public class LocalNodesMap
    {
        public LocalNodesMap()
        {
            this.IndexMap = new Dictionary<ulong, LocalNode>();
            this.LocalRelativePathMap = new Dictionary<string, LocalNode>();
            this.CloudPathMap = new Dictionary<string, LocalNode>();
        }

        public Dictionary<ulong, LocalNode> IndexMap { get; }

        public Dictionary<string, LocalNode> LocalRelativePathMap { get; }

        public Dictionary<string, LocalNode> CloudPathMap { get; }
    }
}

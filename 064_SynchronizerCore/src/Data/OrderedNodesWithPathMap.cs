/*
 * Pairs an ordered list of nodes with a lookup of nodes by relative path. Both are stored as
 * passed and exposed read-only.
 */
using System.Collections.Generic;

using Synchronizer.Common;

namespace Synchronizer.Core.Data
{
    public class OrderedNodesWithPathMap<T> where T : BaseNode
    {
        public OrderedNodesWithPathMap(IReadOnlyList<T> orderedNodes, IReadOnlyDictionary<string, T> relativePathMap)
        {
            this.OrderedNodes = orderedNodes;
            this.RelativePathMap = relativePathMap;
        }

        public IReadOnlyList<T> OrderedNodes { get; }

        public IReadOnlyDictionary<string, T> RelativePathMap { get; }
    }
}

/*
 * Wraps one side's ordered nodes with two lookups: one by current relative path, and one by the
 * cloud path a node was renamed or moved from. The constructor builds the second map from the node
 * states, so every node needs a state before construction. Both lookups return default for an
 * unknown path.
 */
using Synchronizer.Common;
using Synchronizer.Core.Comparison;
using Synchronizer.Core.Data;
using System;
using System.Collections.Generic;

namespace Synchronizer.Core.Synchronization
{
    public class SynchronizationSet<T> where T : BaseNode
    {
        private IReadOnlyDictionary<string, T> pathMap;
        private IReadOnlyDictionary<string, T> renamedFromPathMap;

        public SynchronizationSet(
            OrderedNodesWithPathMap<T> orderedNodesWithPathMap,
            IReadOnlyDictionary<T, NodeState<T>> nodeStates)
        {
            Nodes = orderedNodesWithPathMap.OrderedNodes;
            pathMap = orderedNodesWithPathMap.RelativePathMap;
            NodeStates = nodeStates;

            var renamedFromPathMap = new Dictionary<string, T>();
            foreach (var node in Nodes)
            {
                if (nodeStates.TryGetValue(node, out NodeState<T> nodeState))
                {
                    // Only a known base path that differs from the current one counts as a rename;
                    // e.g. base a/x.txt with current b/x.txt maps a/x.txt to that node.
                    if (nodeState.BaseCloudRelativePath != null && nodeState.BaseCloudRelativePath != node.CloudRelativePath)
                    {
                        var baseNodeCloudRelativePath = nodeState.BaseCloudRelativePath;
                        // Add throws if two nodes share a base path.
                        renamedFromPathMap.Add(baseNodeCloudRelativePath, node);
                    }
                }
                else
                {
                    throw new ArgumentException("nodeStates");
                }
            }

            this.renamedFromPathMap = renamedFromPathMap;
        }

        public IReadOnlyList<T> Nodes { get; }
        public IReadOnlyDictionary<T, NodeState<T>> NodeStates { get; }


        public T GetAtPath(string relativePath)
        {
            pathMap.TryGetValue(relativePath, out T value);
            return value;
        }

        public T GetAtRenamedFromPath(string relativePath)
        {
            renamedFromPathMap.TryGetValue(relativePath, out T value);
            return value;
        }
    }
}

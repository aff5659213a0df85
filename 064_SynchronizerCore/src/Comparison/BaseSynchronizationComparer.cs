/*
 * Turns a set of current nodes into a per-node change state measured against a stored snapshot.
 * Derived classes supply the key, the parent key, the content and metadata tests, and a
 * special-case hook. Compare finds each node's stored counterpart and passes the pair to
 * CompareWithBase. CompareWithBase tests, in order: the special cases, a file/directory kind
 * change, a rename (only for key matches), a content change, and last a metadata change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Synchronizer.Common;

namespace Synchronizer.Core.Comparison
{
    public abstract class BaseSynchronizationComparer<T, TKey>
        where T : BaseNode
    {
        protected abstract bool TryHandleSpecialCases(T oldState, T newState, out NodeState<T> nodeState);

        protected abstract TKey GetKey(T node);

        protected abstract TKey GetParentKey(T node);

        protected abstract bool IsNodeContentUpdated(T oldState, T newState);

        protected abstract bool IsNodeMetadataChanged(T oldState, T newState);

        /// <summary>
        /// Gives every current node its change against the stored state. A node is matched with its
        /// stored state by key; a node whose key is new is matched by path with a stored node that is
        /// gone under its own key (the item was replaced at that path), and is New otherwise. Stored
        /// nodes that are gone are left out: the other side's arbitration finds them missing.
        /// </summary>
        public Dictionary<T, NodeState<T>> Compare(IEnumerable<T> current, IReadOnlyDictionary<string, T> baseByPath, IReadOnlyDictionary<TKey, T> baseByKey, CancellationToken ct)
        {
            var currentNodes = current.ToList();
            // Lets the path match skip a stored node whose key is still present elsewhere. For
            // example, file A moves from "x" to "y" and a new file B is created at "x". B's path
            // finds A's stored entry, but A's key is among the current keys, so B is reported as
            // New rather than as a change of A.
            var currentKeys = new HashSet<TKey>(currentNodes.Select(GetKey));
            // Keyed by node instance; Add throws if the same node, by T's equality, appears twice
            // in current.
            var result = new Dictionary<T, NodeState<T>>();

            foreach (var node in currentNodes)
            {
                ct.ThrowIfCancellationRequested();

                NodeState<T> state;
                if (baseByKey.TryGetValue(GetKey(node), out var baseNode))
                {
                    state = CompareWithBase(baseNode, node, byKey: true);
                }
                else if (node.CloudRelativePath != null && baseByPath.TryGetValue(node.CloudRelativePath, out baseNode) && !currentKeys.Contains(GetKey(baseNode)))
                {
                    state = CompareWithBase(baseNode, node, byKey: false);
                }
                else
                {
                    state = new NodeState<T>(NodeChangeType.New, null);
                }

                result.Add(node, state);
            }

            return result;
        }

        private NodeState<T> CompareWithBase(T baseNode, T node, bool byKey)
        {
            if (TryHandleSpecialCases(baseNode, node, out var specialState))
            {
                return specialState;
            }

            // Reached only when the special-case hook declined; the base node is kept so callers
            // see what the item used to be.
            if (baseNode.IsDirectory != node.IsDirectory)
            {
                return new NodeState<T>(NodeChangeType.TypeChange, baseNode);
            }

            // Renames are judged only for key matches; a path match means the path is unchanged,
            // so it can only differ in kind, content or metadata.
            bool isRenamed = byKey && IsNodeRenamedOrMoved(node, baseNode);
            bool isContentUpdated = IsNodeContentUpdated(baseNode, node);

            NodeChangeType changeType;
            if (isRenamed)
            {
                changeType = isContentUpdated ? NodeChangeType.RenameAndContentChange : NodeChangeType.Rename;
            }
            else if (isContentUpdated)
            {
                changeType = NodeChangeType.ContentChange;
            }
            else
            {
                // Metadata is examined only when there is neither a rename nor a content change,
                // so a more specific type always wins.
                changeType = IsNodeMetadataChanged(baseNode, node) ? NodeChangeType.MetadataChange : NodeChangeType.None;
            }

            return new NodeState<T>(changeType, baseNode);
        }

        private bool IsNodeRenamedOrMoved(T newNode, T oldNodeByKey)
        {
            var newNodeParent = GetParentKey(newNode);
            var oldNodeParent = GetParentKey(oldNodeByKey);

            // Two null parent keys count as the same parent, so two top-level items are compared
            // by name alone.
            var isSameParent = IsKeyEqual(newNodeParent, oldNodeParent);

            bool isRenamed;
            if (isSameParent)
            {
                // Ordinal comparison, so a case-only change such as "a.txt" to "A.txt" counts as a
                // rename.
                isRenamed = !string.Equals(newNode.Name, oldNodeByKey.Name, StringComparison.Ordinal);
            }
            else
            {
                // Any change of parent counts as a move, whatever the name.
                isRenamed = true;
            }

            return isRenamed;
        }

        private bool IsKeyEqual(TKey objA, TKey objB)
        {
            if (objA == null && objB == null)
            {
                return true;
            }

            if (objA == null || objB == null)
            {
                return false;
            }

            return objA.Equals(objB);
        }
    }
}

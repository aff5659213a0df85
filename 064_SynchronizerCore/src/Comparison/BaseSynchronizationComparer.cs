using System;
using Synchronizer.Common;

namespace Synchronizer.Core.Comparison
{
    /// <summary>
    /// Compares an old and a new state of one node. Subclasses supply the key, the parent key and
    /// the change tests for their own node kind.
    /// </summary>
    public abstract class BaseSynchronizationComparer<T, TKey>
        where T : BaseNode
    {
        protected abstract bool TryHandleSpecialCases(T oldState, T newState, out NodeState<T> nodeState);

        protected abstract TKey GetKey(T node);

        protected abstract TKey GetParentKey(T node);

        protected abstract bool IsNodeContentUpdated(T oldState, T newState);

        protected abstract bool IsNodeMetadataChanged(T oldState, T newState);

        /// <summary>
        /// A node counts as renamed or moved when its parent key differs, or when its parent is the
        /// same and its name differs in an ordinal, case-sensitive comparison. A case-only rename
        /// counts.
        /// </summary>
        private bool IsNodeRenamedOrMoved(T newNode, T oldNodeByKey)
        {
            var newNodeParent = GetParentKey(newNode);
            var oldNodeParent = GetParentKey(oldNodeByKey);

            var isSameParent = IsKeyEqual(newNodeParent, oldNodeParent);

            bool isRenamed;
            if (isSameParent)
            {
                isRenamed = !string.Equals(newNode.Name, oldNodeByKey.Name, StringComparison.Ordinal);
            }
            else
            {
                isRenamed = true;
            }

            return isRenamed;
        }

        /// <summary>
        /// Two null keys are equal and a single null is unequal; this avoids calling Equals on
        /// null.
        /// </summary>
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

/*
 * A tree node holding a value and an ordered list of children. AddChild also sets the child's
 * Parent, but the removal methods only drop children from the list and leave their Parent set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Synchronizer.Core.Data
{
    public class TreeNode<T>
    {
        private readonly LinkedList<TreeNode<T>> children;

        public TreeNode(T data)
        {
            Data = data;
            children = new LinkedList<TreeNode<T>>();
        }

        public T Data { get; set; }

        public TreeNode<T> Parent { get; set; }

        /// <summary>
        /// Computed from Children on every call.
        /// </summary>
        public bool IsLeaf => !Children.Any();

        public IEnumerable<TreeNode<T>> Children => children;

        public void AddChild(TreeNode<T> child)
        {
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child));
            }

            children.AddLast(child);
            child.Parent = this;
        }

        public bool RemoveChild(TreeNode<T> child)
        {
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child));
            }

            // Returns false when the node is not a direct child. LinkedList.Remove drops only the
            // first match, so a child added twice still appears once.
            return children.Remove(child);
        }

        public void RemoveChildren(IEnumerable<TreeNode<T>> childrenToRemove)
        {
            if (childrenToRemove == null)
            {
                throw new ArgumentNullException(nameof(childrenToRemove));
            }

            // Items that are not children are skipped without error.
            foreach (var child in childrenToRemove)
            {
                children.Remove(child);
            }
        }

        public override string ToString()
        {
            return $"Tree node: {Data?.ToString()}";
        }
    }
}

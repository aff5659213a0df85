/*
 * Builds a tree breadth-first from a root. Each dequeued node's children come from the callback
 * and are linked to the node in both directions. Only directory children are queued for expansion,
 * so the callback is called for the root and for directories, and files stay leaves.
 */
using System;
using System.Collections.Generic;
using Synchronizer.Core.Data;
using Synchronizer.Common;

namespace Synchronizer.Core.Synchronization
{
    public class NodeTreeGenerator
    {
        public Tree<T> GenerateTree<T>(T root, Func<T, IEnumerable<T>> childrenRetriever) where T : class, INode
        {
            var queue = new Queue<TreeNode<T>>();

            var rootNode = new TreeNode<T>(root);

            queue.Enqueue(rootNode);

            while (queue.Count > 0)
            {
                var currentNode = queue.Dequeue();

                var children = childrenRetriever.Invoke(currentNode.Data);

                foreach (var child in children)
                {
                    var pendingNode = new TreeNode<T>(child);

                    currentNode.AddChild(pendingNode);
                    pendingNode.Parent = currentNode;

                    // A file child is attached but never expanded.
                    if (child.IsDirectory)
                    {
                        queue.Enqueue(pendingNode);
                    }
                }
            }

            return new Tree<T>(rootNode);
        }
    }
}

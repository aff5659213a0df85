/*
 * A rooted tree of TreeNode values that supports breadth-first traversal and a breadth-first
 * structural copy. The copy converts each value through an extractor. Both methods work from a
 * queue, so they handle nodes level by level and children in the order they were added.
 */
using System;
using System.Collections.Generic;

namespace Synchronizer.Core.Data
{
    public class Tree<T>
    {
        public Tree(TreeNode<T> root)
        {
            Root = root;
        }

        public TreeNode<T> Root { get; }

        /// <summary>
        /// Visits the root first and then each level from left to right. For a root with children A
        /// and B, where A has child C, the order is root, A, B, C.
        /// </summary>
        public void Traverse(TreeVisitor<T> visitor)
        {
            var nodesQueue = new Queue<TreeNode<T>>();
            nodesQueue.Enqueue(Root);

            while (nodesQueue.Count > 0)
            {
                var node = nodesQueue.Dequeue();

                visitor.Invoke(node);

                foreach (var child in node.Children)
                {
                    nodesQueue.Enqueue(child);
                }
            }
        }

        public Tree<TNew> Copy<TNew>(DataExtractor<T, TNew> extractor)
            where TNew : class
        {
            var nodesQueue = new Queue<Tuple<TreeNode<T>, TreeNode<TNew>>>();

            // The copy's root gets null data, and the source root's data is never passed to the
            // extractor.
            var extractedTree = new Tree<TNew>(new TreeNode<TNew>(null));
            nodesQueue.Enqueue(new Tuple<TreeNode<T>, TreeNode<TNew>>(Root, extractedTree.Root));

            while (nodesQueue.Count > 0)
            {
                var (parentNode, copyParentNode) = nodesQueue.Dequeue();

                foreach (var child in parentNode.Children)
                {
                    var data = extractor(child.Data);
                    var copyNode = new TreeNode<TNew>(data);
                    copyParentNode.AddChild(copyNode);

                    // Leaves are not queued because they have no children to copy; their converted
                    // data has already been attached above.
                    if (!child.IsLeaf)
                    {
                        var item = new Tuple<TreeNode<T>, TreeNode<TNew>>(child, copyNode);
                        nodesQueue.Enqueue(item);
                    }
                }
            }

            return extractedTree;
        }
    }
}

/*
 * Callback signatures for visiting a tree node, with or without an extra argument.
 */
namespace Synchronizer.Core.Data
{
    public delegate void TreeVisitor<T>(TreeNode<T> node);

    public delegate void TreeVisitor<T, in TP>(TreeNode<T> node, TP parameter);
}

/*
 * Writes a value, which may be null, into a given TreeNode.
 */
namespace QuareFen.Configuration.Core;

internal interface IDynamicWriter
{
    void Write(TreeNode rbox, object? value);
}

/*
 * Reads a value, a length and a per-index uid from a TreeNode.
 */
namespace QuareFen.Configuration.Core;

internal interface IDynamicReader
{
    object? Read(TreeNode rbox);

    int ReadLength(TreeNode rbox);

    string? ReadUid(TreeNode rbox, int index);
}

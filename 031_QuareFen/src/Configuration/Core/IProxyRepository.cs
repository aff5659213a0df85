/*
 * Finds the TreeNode behind an object instance, and removes instances, returning a bool.
 */
namespace QuareFen.Configuration.Core;

internal interface IProxyRepository
{
    TreeNode FindBox(object instance);

    bool Remove(object instance);
}

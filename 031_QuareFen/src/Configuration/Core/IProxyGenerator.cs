/*
 * Builds a proxy object for an owning TreeNode, given a proxy repository.
 */
namespace QuareFen.Configuration.Core;

internal interface IProxyGenerator
{
    object CreateProxy(TreeNode owner, IProxyRepository proxyRepository);
}

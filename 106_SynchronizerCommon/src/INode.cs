/*
 * Minimal node contract telling whether the node is a directory.
 */
namespace Synchronizer.Common
{
    public interface INode
    {
        bool IsDirectory { get; }
    }
}

using Synchronizer.Common;

namespace Synchronizer.Core.Comparison
{
    /// <summary>
    /// Compares local nodes with their stored state, by index node.
    /// </summary>
    public interface IFileSystemSynchronizationComparer : ISynchronizationComparer<LocalNode, ulong>
    {
    }
}

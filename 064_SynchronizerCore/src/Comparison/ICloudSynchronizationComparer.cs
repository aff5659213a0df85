using Synchronizer.Common;

namespace Synchronizer.Core.Comparison
{
    /// <summary>
    /// Compares cloud nodes with their stored state, by key.
    /// </summary>
    public interface ICloudSynchronizationComparer : ISynchronizationComparer<CloudNode, string>
    {
    }
}

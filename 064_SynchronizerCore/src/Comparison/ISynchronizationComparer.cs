using System.Collections.Generic;
using System.Threading;

using Synchronizer.Common;

namespace Synchronizer.Core.Comparison
{
    /// <summary>
    /// Classifies current nodes against base nodes, looked up both by path and by key.
    /// </summary>
    public interface ISynchronizationComparer<T, TKey> where T : BaseNode
    {
        /// <summary>
        /// Build collection of node states, processing current tree.
        /// </summary>
        /// <param name="current">Enumerable for all current nodes.</param>
        /// <param name="baseByPath">Dictionary of all base nodes by path.</param>
        /// <param name="baseByKey">Dictionary of all base nodes by key.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Collection of processed nodes with states.</returns>
        Dictionary<T, NodeState<T>> Compare(IEnumerable<T> current, IReadOnlyDictionary<string, T> baseByPath, IReadOnlyDictionary<TKey, T> baseByKey, CancellationToken ct);
    }
}

using System.Collections.Generic;

using Synchronizer.Common;

namespace Synchronizer.Core.Data
{
    /// <summary>
    /// Discovered local nodes, plus paths the traversal expected to find but did not.
    /// </summary>
    public class LocalNodesDiscoveryResult
    {
        public LocalNodesDiscoveryResult(IReadOnlyList<LocalNode> nodes, IEnumerable<string> notFoundAtLocalRelativePath)
        {
            this.Nodes = nodes;
            this.NotFoundAtLocalRelativePath = notFoundAtLocalRelativePath;
        }

        public IReadOnlyList<LocalNode> Nodes { get; }

        /// <summary>
        /// Collection of relative paths that may have been removed ven through some nodes are not changed during traverse.
        /// </summary>
        public IEnumerable<string> NotFoundAtLocalRelativePath { get; }
    }
}

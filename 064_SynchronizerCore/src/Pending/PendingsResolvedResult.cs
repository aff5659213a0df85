using System.Collections.Generic;
using Synchronizer.Common;

namespace Synchronizer.Core.Pending
{
    /// <summary>
    /// Result of resolving pendings, holding the items that may be synced again.
    /// </summary>
    public class PendingsResolvedResult
    {
        public PendingsResolvedResult()
        {
            this.LocalFileRelativePaths = new List<string>();
            this.CloudFileKeys = new Dictionary<string, CloudChangeType>();
        }

        // local file relative paths, for which we can try a sync
        public IList<string> LocalFileRelativePaths { get; }

        // cloud keys, for which we can try a sync
        public IDictionary<string, CloudChangeType> CloudFileKeys { get; }
    }
}

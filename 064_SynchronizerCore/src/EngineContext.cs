/*
 * Holds the inputs and outputs of one sync iteration: the operations count it starts from, the
 * discovered local and cloud changes or full-discovery flags, and the Error and NewOperationsCount
 * results the executor writes back. NewOperationsCount starts at -1 in both constructors and
 * changes only when a run stores a count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synchronizer.Core.Data;

namespace Synchronizer.Core
{
    public class EngineContext
    {
        /// <summary>
        /// Incremental form: both change lists are required and non-null, and neither
        /// full-discovery flag is set.
        /// </summary>
        public EngineContext(long operationsCount, IEnumerable<LocalChangeDiscovery> localDiscoveryPaths, IEnumerable<CloudChangeDiscovery> cloudChanges)
        {
            LocalDiscoveryChanges = localDiscoveryPaths ?? throw new ArgumentNullException(nameof(localDiscoveryPaths));
            CloudDiscoveryChanges = cloudChanges ?? throw new ArgumentNullException(nameof(cloudChanges));
            OperationsCount = operationsCount;
            FullCloudDiscovery = false;
            FullLocalDiscovery = false;

            this.NewOperationsCount = -1;
        }

        /// <summary>
        /// Full form: local discovery is always full, cloud discovery only when requested, and
        /// empty lists keep ToString and enumeration free of nulls.
        /// </summary>
        public EngineContext(long operationsCount, bool fullCloudDiscovery)
        {
            OperationsCount = operationsCount;
            FullLocalDiscovery = true;
            FullCloudDiscovery = fullCloudDiscovery;

            LocalDiscoveryChanges = new List<LocalChangeDiscovery>();
            CloudDiscoveryChanges = new List<CloudChangeDiscovery>();
            NewOperationsCount = -1;
        }

        public IEnumerable<LocalChangeDiscovery> LocalDiscoveryChanges { get; }

        public IEnumerable<CloudChangeDiscovery> CloudDiscoveryChanges { get; }

        public bool FullCloudDiscovery { get; }

        public bool FullLocalDiscovery { get; }

        public long OperationsCount { get; }

        public bool Error { get; set; }

        public long NewOperationsCount { get; set; }
        
        public override string ToString()
        {
            // Count() enumerates the sequence; for example, 3 local changes with full cloud
            // discovery gives "3 local changes discovered ; Full CLOUD discovery!".
            var localResultAsString = this.FullLocalDiscovery ? "Full LOCAL discovery" : $"{this.LocalDiscoveryChanges.Count()} local changes discovered";
            var cloudResultAsString = this.FullCloudDiscovery ? "Full CLOUD discovery!" : $"{this.CloudDiscoveryChanges.Count()} cloud changes discovered";

            return localResultAsString + " ; " + cloudResultAsString;
        }
    }
}

using System.Collections.Generic;

namespace Synchronizer.Core
{
    /// <summary>
    /// Shared state for all commands of one executor run, including commands running in parallel.
    /// </summary>
    public class CommandsContext
    {
        public CommandsContext()
        {
            RenamedToTempOnCloudLocalNodes = new Dictionary<ulong, string>();
        }

        /// <summary>
        /// Gets or sets a value indicating whether cloud space is exceeded, due to operation from the current sync iteration
        /// </summary>
        public bool IsCloudSpaceExceeded { get; set; }

        /// <summary>
        /// Starts at the iteration's counter; commands advance it as they write to the cloud.
        /// </summary>
        public long LastWriteOperationsCount { get; set; }

        public bool IncorrectWriteOperationsCountEncountered { get; set; }

        /// <summary>
        /// Keyed by local node id, value is the temporary cloud name.
        /// </summary>
        public Dictionary<ulong, string> RenamedToTempOnCloudLocalNodes { get; }
    }
}

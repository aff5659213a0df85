/*
 * Mutable scratch state that several command-generation steps share. Each collection starts empty
 * and is exposed through a getter-only property, so the reference never changes but its contents
 * do. Every step given the same context therefore sees what the other steps added.
 */
using System.Collections.Generic;

using Synchronizer.Common;

namespace Synchronizer.Core.Data
{
    public class CommandsGenerationContext
    {
        public CommandsGenerationContext()
        {
            this.NodesOnSamePaths = new Dictionary<string, LocalNode>();
            this.LocalTempRenamedPaths = new HashSet<string>();

            // Rename commands set aside instead of being emitted at once. The list keeps them in
            // the order they were added.
            this.DelayedRenameCommands = new List<ISyncCommand>();
            this.LocalConflictKeys = new HashSet<string>();

            this.LocalNodesToUpdateMetadata = new List<LocalNode>();
            this.CloudNodesToUpdateMetadata = new List<CloudNode>();
        }

        public Dictionary<string, LocalNode> NodesOnSamePaths { get; }

        public List<ISyncCommand> DelayedRenameCommands { get; }

        public HashSet<string> LocalConflictKeys { get; }

        public HashSet<string> LocalTempRenamedPaths { get; }

        public List<LocalNode> LocalNodesToUpdateMetadata { get; }

        public List<CloudNode> CloudNodesToUpdateMetadata { get; }

    }
}

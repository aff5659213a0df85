/*
 * Sorts generated sync commands into five buckets so they can be run in stages: tree-affecting
 * commands, early and parallel file transfers, and file and directory deletions.
 */
using System.Collections.Generic;

namespace Synchronizer.Core.Data
{
    public class CommandsLists
    {
        public CommandsLists()
        {
            TreeAffectingCommands = new List<ISyncCommand>();
            // The transfer buckets accept only IFileTransferCommand, so every item in them carries
            // a Size and a Direction.
            ParallelCommands = new List<IFileTransferCommand>();
            EarlyFileTransferCommands = new List<IFileTransferCommand>();

            DeleteFileCommands = new List<ISyncCommand>();
            DeleteDirectoryCommands = new List<ISyncCommand>();
        }

        public List<ISyncCommand> TreeAffectingCommands { get; }

        public List<IFileTransferCommand> EarlyFileTransferCommands { get; }

        public List<IFileTransferCommand> ParallelCommands { get; }

        public List<ISyncCommand> DeleteFileCommands { get; }

        public List<ISyncCommand> DeleteDirectoryCommands { get; }
    }
}

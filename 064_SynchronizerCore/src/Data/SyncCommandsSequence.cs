/*
 * Names a group of sync commands and flags whether they may run in parallel; the caller's
 * collection is kept by reference, so later changes to it show through.
 */
using System.Collections.Generic;

namespace Synchronizer.Core.Data
{
    public class SyncCommandsSequence
    {
        public SyncCommandsSequence(ICollection<ISyncCommand> commands, bool supportsParallelExecution, string name)
        {
            Commands = commands;
            SupportsParallelExecution = supportsParallelExecution;
            Name = name;
        }
        public bool SupportsParallelExecution { get; }
        public ICollection<ISyncCommand> Commands { get; }
        public string Name { get; }
        /// <summary>
        /// Count is read on each call, e.g. three commands named X give "CommandsSequence X, Count:
        /// 3".
        /// </summary>
        public override string ToString() => $"CommandsSequence {Name}, Count: {Commands.Count}";
    }
}

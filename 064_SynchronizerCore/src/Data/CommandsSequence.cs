/*
 * Names a batch of sync commands and flags whether they may run in parallel. The collection
 * reference is stored as passed, not copied.
 */
using System.Collections.Generic;

namespace Synchronizer.Core.Data
{
    public class CommandsSequence
    {
        public CommandsSequence(ICollection<ISyncCommand> commands, bool supportsParallelExecution, string name)
        {
            this.Commands = commands;
            this.SupportsParallelExecution = supportsParallelExecution;
            this.Name = name;
        }

        public bool SupportsParallelExecution { get; }

        public ICollection<ISyncCommand> Commands { get; }

        public string Name { get; }

        public override string ToString()
        {
            // Reads Commands.Count, so a null collection throws here; a sequence named X with
            // three commands prints "CommandsSequence X, Count: 3".
            return $"CommandsSequence {Name}, Count: {Commands.Count}";
        }
    }
}

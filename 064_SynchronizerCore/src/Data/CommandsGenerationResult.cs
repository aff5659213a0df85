/*
 * Carries the result of command generation: a read-only list of command sequences and the names of
 * deleted local nodes. Both are set once in the constructor, and the enumerable is stored exactly
 * as passed.
 */
using System.Collections.Generic;

namespace Synchronizer.Core.Data
{
    public class CommandsGenerationResult
    {
        public CommandsGenerationResult(IReadOnlyList<CommandsSequence> commandsSequences, 
            IEnumerable<string> deletedLocalNodesNames)
        {
            CommandsSequences = commandsSequences;
            DeletedLocalNodesNames = deletedLocalNodesNames;
        }

        public IReadOnlyList<CommandsSequence> CommandsSequences { get; }

        public IEnumerable<string> DeletedLocalNodesNames { get; }
    }
}

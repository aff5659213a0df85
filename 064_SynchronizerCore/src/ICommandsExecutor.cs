/*
 * Contract for running a series of command sequences against an engine context, with cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Synchronizer.Core.Data;

namespace Synchronizer.Core
{
    public interface ICommandsExecutor
    {
        Task Start(IEnumerable<CommandsSequence> syncCommandsSequences, EngineContext context, CancellationToken ct);
    }
}

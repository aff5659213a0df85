/*
 * Runs a command with a context under graceful and shutdown cancellation tokens, either with a
 * typed result or without one.
 */
using OfficeSuite.Organizer.Core.Sync.Commands;
using System.Threading.Tasks;
using System.Threading;

namespace OfficeSuite.Organizer.Core.Sync.Execution
{
    public interface ICommandBus
    {
        /// <summary>
        /// TResult appears only in the constraint and the return type, and C# cannot infer it from
        /// those, so callers must name all three type arguments.
        /// </summary>
        Task<TResult> Execute<TCommand, TContext, TResult>
            (TCommand command, TContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
            where TCommand : ICommand<TResult>;

        Task Execute<TCommand, TContext>
        (TCommand command, TContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
        where TCommand : ICommand;
    }
}

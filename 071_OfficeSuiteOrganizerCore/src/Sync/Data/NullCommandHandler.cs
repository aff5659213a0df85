using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Organizer.Core.Sync.Data
{
    /// <summary>
    /// The handler mapped to a command that a kind of account has no work for: it completes at once, in any execution
    /// context.
    /// </summary>
    public class NullCommandHandler<TCommand> : ICommandHandler<TCommand, object>
        where TCommand : ICommand
    {
        public Task Execute(TCommand command, object context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken) =>
            Task.CompletedTask;
    }

    /// <summary>
    /// The handler mapped to a command with a result that a kind of account has no work for: it completes at once with the
    /// result type's default.
    /// </summary>
    public class NullCommandHandler<TCommand, TResult> : ICommandHandler<TCommand, object, TResult>
        where TCommand : ICommand<TResult>
    {
        public Task<TResult> Execute(TCommand command, object context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken) =>
            Task.FromResult(default(TResult));
    }
}

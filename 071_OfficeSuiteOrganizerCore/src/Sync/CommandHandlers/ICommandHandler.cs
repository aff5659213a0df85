/*
 * Declares two handler shapes: one for ICommand returning a plain Task, and one for
 * ICommand<TResult> returning Task<TResult>. Both take a context plus graceful and shutdown
 * tokens. Both are contravariant in command and context, so a handler for a base type can stand in
 * for a derived one.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Organizer.Core.Sync.CommandHandlers
{
    public interface ICommandHandler<in TCommand, in TContext> : ICommandHandlerBase<TCommand>, ICommandHandler
        where TCommand : ICommand
    {
        Task Execute(TCommand command, TContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken);
    }

    public interface ICommandHandler<in TCommand, in TContext, TResult> : ICommandHandlerBase<TCommand>, ICommandHandler
        where TCommand : ICommand<TResult>
    {
        Task<TResult> Execute(TCommand command, TContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken);
    }
}

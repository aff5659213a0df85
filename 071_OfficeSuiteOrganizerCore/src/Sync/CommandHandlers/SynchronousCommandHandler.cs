/*
 * Base class for handlers whose work completes without awaiting. Subclasses implement
 * ExecuteSynchronously, and Execute wraps its value in an already-completed Task.
 */
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Execution;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Sync.CommandHandlers
{
    public abstract class SynchronousCommandHandler<TCommand, TContext, TResult> : ICommandHandler<TCommand, TContext, TResult>
    where TCommand : ICommand<TResult>
    {
        protected abstract TResult ExecuteSynchronously(TCommand command, TContext context, CancellationToken gracefulToken, CancellationToken shutdownToken);

        public Task<TResult> Execute(TCommand command, TContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
        {
            var result = ExecuteSynchronously(command, context, gracefulCancellationToken, shutdownCancellationToken);
            // The work has finished before the Task is returned. An exception from
            // ExecuteSynchronously is thrown directly from Execute instead of being returned as a
            // faulted Task.
            return Task.FromResult(result);
        }
    }
}

/*
 * Declares the dispatching command task, a prioritized item run through a command bus with a
 * context derived from CommandExecutionContext. A task can be cancelled outright or by a priority,
 * can be cloned, and can be completed from outside through TrySetCanceled or TrySetException.
 * IBaseCommandTask adds covariant read access to the wrapped command.
 */
using System;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Core.Sync.Priority;

namespace OfficeSuite.Organizer.Core.Sync.Dispatching
{
    public interface IBaseCommandTask<out TBaseCommand> : ICommandTask
    {
        TBaseCommand Command { get; }
    }

    public interface ICommandTask : IPriorityItem
    {
        void Execute<TContext>(ICommandBus commandBus, TContext context, System.Threading.CancellationToken gracefulCancellationToken, System.Threading.CancellationToken shutdownCancellationToken)
            where TContext : CommandExecutionContext;

        void Cancel();

        void CancelByPriority(ExecutionPriority cancellationPriority);

        bool IsCancelledByPriority { get; }

        bool TrySetCanceled(System.Threading.CancellationToken cancellationToken);

        void TrySetException(Exception exception);

        ICommandTask Clone();

        ExecutionPriority CancellationPriority { get; }
    }
}

using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Core.Sync.Priority;
using System;
using System.Threading;
using System.Threading.Tasks;
using ICommand = OfficeSuite.Organizer.Core.Sync.Commands.ICommand;

namespace OfficeSuite.Organizer.Core.Spooling
{
    /// <summary>
    /// A queued command whose outcome is completed through TrySetException or TrySetCanceled; the
    /// Try prefix means completing an already finished task returns false instead of throwing.
    /// </summary>
    public interface ICommandTask : IPriorityItem, IDisposable
    {
        /// <summary>
        /// Execute the comand task
        /// </summary>
        /// <param name="commandBus">Bus used for excecuting commands</param>
        /// <param name="context">Command context</param>
        /// <param name="priorityCancellationToken">Cancellation token provided by priority queue</param>
        /// <param name="shutdownCancellationToken">Shutdown cancellation token</param>
        Task ExecuteAsync<TContext>(ICommandBus commandBus, TContext context, CancellationToken priorityCancellationToken, CancellationToken shutdownCancellationToken);
        /// <summary>
        /// Two tokens are passed because the queue may cancel a task in favor of higher priority
        /// work, which differs from application shutdown.
        /// </summary>
        bool TrySetException(Exception ex);
        bool TrySetCanceled();
        bool IsClientCancellationRequested { get; }
        /// <summary>
        /// Clone yields a fresh task for the same command, so a cancelled or preempted command can
        /// be queued again.
        /// </summary>
        ICommandTask Clone();
        ICommand Command { get; }
    }
}

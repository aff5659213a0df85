/*
 * Wraps one command that returns no value, together with its priority and a completion source
 * whose Task the submitter awaits. It follows the same life cycle as the result-returning
 * CommandTask. The client token cancels the Task through a registration until ExecuteAsync removes
 * it. Execution then runs under a token linked from the client, priority and shutdown tokens.
 * Completion happens once the command bus returns. Clone copies share the completion source.
 */
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Execution;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Spooling
{
    public class CommandTask<TCommand> : ICommandTaskNoResult
        where TCommand : ICommand
    {
        /// <summary>
        /// Used for the constructor's registration, for the linked token in ExecuteAsync, and by
        /// IsClientCancellationRequested.
        /// </summary>
        private readonly CancellationToken clientGracefulCancellationToken;

        private CancellationTokenRegistration? clientGracefulCancellationTokenRegistration;

        private readonly object objLock  = new object();

        /// <summary>
        /// Task exposes this source as a plain Task, so callers observe only completion,
        /// cancellation or failure.
        /// </summary>
        protected readonly TaskCompletionSource<int> taskCompletionSource = new (TaskCreationOptions.RunContinuationsAsynchronously);

        public CommandTask(TCommand command, ExecutionPriority priority, CancellationToken clientGracefulCancellationToken)
        {
            this.Command = command;
            this.Priority = priority;
            this.clientGracefulCancellationToken = clientGracefulCancellationToken;

            // An already-cancelled token makes Register run the callback immediately, so the task
            // starts out cancelled.
            clientGracefulCancellationTokenRegistration = clientGracefulCancellationToken.Register(() => taskCompletionSource.TrySetCanceled(clientGracefulCancellationToken));

            // Orders the constructor's writes before any later publication of this object to
            // another thread.
            Thread.MemoryBarrier();
        }

        /// <summary>
        /// Used by Clone so that copies share the completion source. The registration reads the
        /// field when it fires later, so it targets the shared source; a token already cancelled
        /// fires before the field is set, so the shared source is cancelled here.
        /// </summary>
        protected CommandTask(TCommand command, ExecutionPriority priority, CancellationToken gracefulCancellationToken, TaskCompletionSource<int> taskCompletionSource) : this(command, priority, gracefulCancellationToken)
        {
            this.taskCompletionSource = taskCompletionSource;
            if (gracefulCancellationToken.IsCancellationRequested)
            {
                this.taskCompletionSource.TrySetCanceled(gracefulCancellationToken);
            }
        }

        public async Task ExecuteAsync<TContext>(ICommandBus commandBus, TContext context, CancellationToken priorityCancellationToken, CancellationToken shutdownCancellationToken)
        {
            if (commandBus == null)
            {
                throw new ArgumentNullException(nameof(commandBus));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // After this call, client cancellation only reaches the command through the linked
            // token instead of cancelling Task itself.
            this.Disconnect();

            using var gracefulPriorityAndShutdownLinkedTokensSource = CancellationTokenSource.CreateLinkedTokenSource(new[] { clientGracefulCancellationToken, priorityCancellationToken, shutdownCancellationToken });

            // Throws OperationCanceledException to the caller when any of the three tokens is
            // already cancelled, and the command bus is never called.
            gracefulPriorityAndShutdownLinkedTokensSource.Token.ThrowIfCancellationRequested();
            await commandBus.Execute<TCommand, TContext>(this.Command, context, gracefulPriorityAndShutdownLinkedTokensSource.Token, shutdownCancellationToken);
            // Has no effect when the shared source was already completed by another copy or by a
            // cancellation.
            taskCompletionSource.TrySetResult(0);
        }

        /// <summary>
        /// Whether or not client had cancelled this task through spool call to <see cref="Cancel{TTask}(TTask)"/>
        /// </summary>
        public bool IsClientCancellationRequested => this.clientGracefulCancellationToken.IsCancellationRequested;

        /// <summary>
        /// Sets exception of this task
        /// </summary>
        /// <param name="ex"></param>
        public bool TrySetException(Exception ex) => this.taskCompletionSource.TrySetException(ex);

        /// <summary>
        /// Cancels with no token attached and returns false if Task has already completed.
        /// </summary>
        public bool TrySetCanceled() => this.taskCompletionSource.TrySetCanceled();

        /// <summary>
        /// Task to be awaited
        /// </summary>
        public Task Task => this.taskCompletionSource.Task;

        ICommand ICommandTask.Command => Command;

        public ExecutionPriority Priority { get; }
        public TCommand Command { get; }

        public ICommandTask Clone()
        {
            // The new copy makes its own registration, so each copy has to be disposed or executed
            // to remove its own registration.
            return new CommandTask<TCommand>(this.Command, this.Priority, this.clientGracefulCancellationToken, this.taskCompletionSource);
        }

        public void Dispose()
        {
            Disconnect();
        }

        private void Disconnect()
        {
            // Serialises Dispose and ExecuteAsync so the registration is disposed at most once.
            lock (this.objLock)
            {
                if (clientGracefulCancellationTokenRegistration != null)
                {
                    clientGracefulCancellationTokenRegistration.Value.Dispose();
                    clientGracefulCancellationTokenRegistration = null;
                } 
            }
        }
    }
}

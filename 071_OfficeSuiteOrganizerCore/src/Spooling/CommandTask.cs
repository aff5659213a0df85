/*
 * Wraps one command with its priority and a completion source whose Task the submitter awaits for
 * the typed result. Until execution starts, cancelling the client token cancels that Task through
 * a token registration. ExecuteAsync removes the registration, links the client, priority and
 * shutdown tokens, runs the command through the command bus and stores the result. Copies made by
 * Clone share one completion source, so whichever copy completes it settles the single awaited
 * Task.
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
    public class CommandTask<TCommand, TResult> : ICommandTask<TResult>
        where TCommand : ICommand<TResult>
    {
        private readonly CancellationToken clientGracefulCancellationToken;

        /// <summary>
        /// Continuations run asynchronously, so the thread that calls TrySetResult, TrySetCanceled
        /// or TrySetException does not also run the awaiting code inline.
        /// </summary>
        protected readonly TaskCompletionSource<TResult> taskCompletionSource =
            new(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// Set to null by Disconnect, so a second call from Dispose or ExecuteAsync finds nothing
        /// to dispose.
        /// </summary>
        private CancellationTokenRegistration? clientGracefulCancellationTokenRegistration;

        private readonly object objLock = new();

        public CommandTask(TCommand command, ExecutionPriority priority, CancellationToken clientGracefulCancellationToken)
        {
            this.Command = command;
            this.Priority = priority;
            this.clientGracefulCancellationToken = clientGracefulCancellationToken;
            
            // If the token is already cancelled, Register runs the callback at once, so a task
            // built with a cancelled token is cancelled before anyone awaits it.
            clientGracefulCancellationTokenRegistration = clientGracefulCancellationToken.Register(() => taskCompletionSource.TrySetCanceled(clientGracefulCancellationToken));

            // A full fence, so the constructor's writes are ordered before any later write that
            // hands this object to another thread.
            Thread.MemoryBarrier();
        }

        /// <summary>
        /// Used by Clone so that copies share one completion source. The registration made by the
        /// chained constructor reads the field when it fires later, so it completes the shared source;
        /// a token already cancelled fires before the field is set, so the shared source is cancelled here.
        /// </summary>
        protected CommandTask(TCommand command, ExecutionPriority priority, CancellationToken gracefulCancellationToken, TaskCompletionSource<TResult> taskCompletionSource) : this(command, priority, gracefulCancellationToken)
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

            // From here on, a client cancellation no longer cancels Task directly. It reaches the
            // command only through the linked token, and the outcome then depends on the command
            // bus.
            this.Disconnect();

            using var gracefulPriorityAndShutdownLinkedTokensSource = CancellationTokenSource.CreateLinkedTokenSource(new[] { clientGracefulCancellationToken, priorityCancellationToken, shutdownCancellationToken });
            
            // A token cancelled before execution throws OperationCanceledException out of this
            // method without touching the completion source. If the client token was cancelled
            // before Disconnect, the registration has already cancelled it.
            gracefulPriorityAndShutdownLinkedTokensSource.Token.ThrowIfCancellationRequested();
            var result = await commandBus.Execute<TCommand, TContext, TResult>(this.Command, context, gracefulPriorityAndShutdownLinkedTokensSource.Token, shutdownCancellationToken);
            // Does nothing if the shared source is already complete, for example when another copy
            // made by Clone completed it first.
            taskCompletionSource.TrySetResult(result);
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

        public bool TrySetCanceled() => this.taskCompletionSource.TrySetCanceled();
        
        /// <summary>
        /// Task to be awaited
        /// </summary>
        public Task<TResult> Task => this.taskCompletionSource.Task;

        ICommand ICommandTask.Command => Command;

        public ExecutionPriority Priority { get; }
        public TCommand Command { get; }

        public ICommandTask Clone()
        {
            // The copy registers again on the same client token, so disposing one copy leaves the
            // other copy's registration in place.
            return new CommandTask<TCommand, TResult>(this.Command, this.Priority, this.clientGracefulCancellationToken, this.taskCompletionSource);
        }

        public void Dispose()
        {
            Disconnect();
        }

        private void Disconnect()
        {
            // The lock keeps Dispose and ExecuteAsync, which may run on different threads, from
            // disposing the same registration twice.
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

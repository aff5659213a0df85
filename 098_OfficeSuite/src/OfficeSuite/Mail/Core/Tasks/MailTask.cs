/*
 * Wraps one mail command with its priority and exposes its outcome through a TaskCompletionSource
 * that callers await. Two tokens reach the command: a graceful one, tripped by the caller's token
 * or by Cancel, and a shutdown token passed through unchanged. On OperationCanceledException,
 * Cancelled handlers run first and may set DoNotCancelTaskCompletionSource to keep the awaited
 * task pending. This pairs with CloneForRequeue: the clone shares the same completion source, so
 * whichever copy finishes completes the original awaiter.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Enums;

namespace OfficeSuite.Mail.Core.Tasks
{
    class MailTask 
    {
        private readonly IMailCommand mailCommand;
        public readonly TaskCompletionSource<Object> tcs;
        private readonly CancellationTokenSource gracefulCancellationTokenSource;
        private readonly CancellationToken shutdownToken;
        private readonly Func<MailTask> cloneFunc;
        private readonly object eventLock = new object();
        private EventHandler<TaskCancellationEventArgs> cancelled;
        public ExecutionPriority Priority { get { return priority; } }
        private readonly ExecutionPriority priority;

        public event EventHandler<TaskCancellationEventArgs> Cancelled
        {
            add
            {
                lock (eventLock)
                    cancelled += value;
            }
            remove
            {
                lock (eventLock)
                    cancelled -= value;
            }
        }

        /// <summary>
        /// Continuations of the awaited task run asynchronously, so a caller's await does not
        /// resume inline on the thread executing the command.
        /// </summary>
        public MailTask(
            IMailCommand command,
            ExecutionPriority priority,
            CancellationToken cancellationToken,
            CancellationToken shutdownToken) :
            this(command, priority, cancellationToken, shutdownToken, new TaskCompletionSource<Object>(TaskCreationOptions.RunContinuationsAsynchronously))
        {
            
        }

        private MailTask(
            IMailCommand command,
            ExecutionPriority priority,
            CancellationToken cancellationToken,
            CancellationToken shutdownToken,
            TaskCompletionSource<Object> tcs
            )
        {
            this.mailCommand = command;
            this.priority = priority;
            this.tcs = tcs;
            // Each instance gets a fresh linked source, because Execute disposes it when done.
            this.gracefulCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            this.shutdownToken = shutdownToken;

            // The clone gets a cloned command, the original tokens and the shared completion
            // source, and builds its own linked source in the constructor.
            this.cloneFunc = () => new MailTask(mailCommand.Clone(), priority, cancellationToken, shutdownToken, tcs);
        }

        public void Execute()
        {
            try
            {
                var result = mailCommand.Execute(gracefulCancellationTokenSource.Token, shutdownToken);
                tcs.TrySetResult(result);
            }
            catch (OperationCanceledException)
            {
                var cancellationEventArgs = new TaskCancellationEventArgs();
                EventHandler<TaskCancellationEventArgs> eventHandler;
                // The delegate is copied under the lock and invoked outside it, so handlers do not
                // run while eventLock is held.
                lock(eventLock)
                    eventHandler = cancelled;
                if (eventHandler != null)
                    eventHandler(this, cancellationEventArgs);
                if (!cancellationEventArgs.DoNotCancelTaskCompletionSource)
                    tcs.TrySetCanceled();
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }
            finally
            {
                // The source is disposed after every run, which is why Cancel catches
                // ObjectDisposedException.
                gracefulCancellationTokenSource.Dispose();
            }
        }

        public void Cancel()
        {
            // Commands that report they cannot be cancelled ignore Cancel; only the shutdown token
            // still reaches them.
            if (mailCommand.CanBeCancelled)
            {
                try
                {
                    gracefulCancellationTokenSource.Cancel();
                }
                catch (ObjectDisposedException)
                {
                    // Already executed; nothing left to cancel.
                }
            }
        }

        public MailTask CloneForRequeue()
        {
            return cloneFunc();
        }
    }
}

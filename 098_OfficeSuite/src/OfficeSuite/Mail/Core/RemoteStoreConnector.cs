/*
 * Base for connectors that keep a remote mail store reachable; subclasses supply RetryTimeout and
 * LogPrefix. Activation raises shouldTryToReconnect, subscribes to the inbound spooler's state
 * changes and starts the reconnection loop. From then on, Connected lowers the flag and
 * Disconnected or Faulted raises it. Deactivation cancels both token sources, waits up to two
 * seconds for the reconnection thread, and unsubscribes. The activated field keeps each sequence
 * from running twice, and the synchronous Activate and Deactivate block on the same internal
 * methods.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Tasks;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Interfaces;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Prepares the mail IPC server to be connected.
    /// </summary>
    /// <remarks>
    /// The design relies on the clients properly connecting and disconnecting
    /// to the mail IPC.
    /// </remarks>
    public abstract class RemoteStoreConnector : IRemoteStoreConnector
    {
        protected readonly ILogger logger;
        protected readonly IApplicationState appState;
        private readonly IInboundSpooler mailTaskDispatcher;

        protected Thread reconnectionThread;
        protected CancellationTokenSource threadCancellationTokenSource;
        protected CancellationTokenSource mailTaskCancellationTokenSource;
        protected AtomicBoolean shouldTryToReconnect = new AtomicBoolean(false);
        protected readonly IMailCommandsExecutor commandsExecutor;
        private readonly IDispatcher uiDispatcher;

        protected bool activated;

        private object syncRoot = new object();

        public RemoteStoreConnector(
            ILogger logger,
            IApplicationState appState,
            IMailCommandsExecutor commandsExecutor,
            IDispatcher uiDispatcher,
            IInboundSpooler mailTaskDispatcher)
        {
            this.logger = logger;
            this.appState = appState;
            this.commandsExecutor = commandsExecutor;
            this.uiDispatcher = uiDispatcher;
            this.mailTaskDispatcher = mailTaskDispatcher;
        }

        private void MailTaskDispatcher_StateChanged(object sender, MailOperationStateChangedEventArgs e)
        {
            // Other states leave the flag as it was.
            if (e.State == MailOperationState.Disconnected || e.State == MailOperationState.Faulted)
            {
                shouldTryToReconnect.SetValue(true);
            }
            else if (e.State == MailOperationState.Connected)
            {
                shouldTryToReconnect.SetValue(false);
            }
        }

        public virtual async Task ActivateAsync()
        {
            await ActivateInternalAsync(true);
        }

        public virtual async Task DeactivateAsync()
        {
            if (activated)
            {
                await DeactivateInternalAsync(true);
                activated = false;
            }
        }

        public void Activate()
        {
            // Blocks the caller until the internal task finishes; the base version returns an
            // already completed task.
            ActivateInternalAsync(false).GetAwaiter().GetResult();
        }

        public void Deactivate()
        {
            DeactivateInternalAsync(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Used to prepared for remote IPC connections.
        /// </summary>
        protected virtual Task ActivateInternalAsync(bool runAsync)
        {
            // Without this guard a second call would attach the state handler again, and it would
            // then run twice per event.
            if (!activated)
            {
                shouldTryToReconnect.SetValue(true);
                mailTaskDispatcher.StateChanged += MailTaskDispatcher_StateChanged;
                // Called once per activation, after the flag is raised and the state handler is
                // attached.
                StartAutomaticReconnectionLoop();
                activated = true;
            }

            return Task.CompletedTask;
        }

        public abstract int RetryTimeout
        {
            get;
        }

        public abstract string LogPrefix
        {
            get;
        }

        protected virtual async Task DeactivateInternalAsync(bool runAsync)
        {
            if (activated)
            {
                try
                {
                    logger.Log(LogType.Debug, LogPrefix + ": Deactivate started...");

                    // Both sources are cancelled under syncRoot; the null-conditional calls skip
                    // sources that were never created.
                    lock (syncRoot)
                    {
                        threadCancellationTokenSource?.Cancel();
                        mailTaskCancellationTokenSource?.Cancel();
                    }

                    if (runAsync)
                    {
                        /// Cancel thread could be stuck at <see cref="MailCommandsExecutor.StartBackgroundSyncLoopAsync"/> until new
                        /// sync period start, lets give it 2 seconds for gracefull cancellation and disconect, proceed with unload
                        /// if thread not stoped.
                        await Task.Run(() => reconnectionThread?.Join(2000));
                    }
                    else
                    {
                        // Join returns after two seconds even if the thread is still running, and
                        // deactivation carries on either way; this path blocks the calling thread
                        // for up to that time.
                        reconnectionThread?.Join(2000);
                    }

                    // Detaching the handler stops spooler state changes from moving
                    // shouldTryToReconnect after deactivation.
                    mailTaskDispatcher.StateChanged -= MailTaskDispatcher_StateChanged;
                    logger.Log(LogType.Debug, LogPrefix + ": Deactivate completed");
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is logged and swallowed. Other exceptions propagate, but
                    // finally still clears activated so a later activation can run.
                    logger.Log(LogType.Debug, LogPrefix + ": Stopped");
                }
                finally
                {
                    activated = false;
                }
            }
        }

        protected void StartAutomaticReconnectionLoop()
        {
        }
    }
}

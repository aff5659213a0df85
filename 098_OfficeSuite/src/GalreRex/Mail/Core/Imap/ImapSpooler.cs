namespace OfficeSuite.Mail.Core.Imap
{
    using System;
    using System.Threading;
    using OfficeSuite.Framework;
    using OfficeSuite.Mail.Core.Imap.Commands;
    using OfficeSuite.Mail.Core.Interfaces;
    using OfficeSuite.Mail.Core.Tasks;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Core.Enums;
    using OfficeSuite.Organizer.Core.ServiceInterfaces;
    using OfficeSuite.Organizer.Core.Tasks;

    internal class ImapSpooler : SpoolerBase, IUnsolicitedMessageQueueDispatcher
    {
        private CancellationTokenSource idleCancellationTokenSource;
        private readonly IIdleListener idleListener;

        public ImapSpooler(
            IInboundConnectionConnector inboundConnectionConnector,
            IDispatcher uiDispatcher,
            IAccountSettingsService accountSettingsService,
            ILogger logger,
            IInboundConnection inboundConnection,
            IIdleListener idleListener,
            Func<RemoteFolder, ExecuteUnsolicitedMessageQueueCommand> commandFactory,
            IObservable<MailOperationStateChangedEventArgs> stateChangedObservable,
            IObservable<EventArguments.UnseenMessagesCreatedEventArgs> recentMessagesCreatedObservable,
            IObservable<Messages.FolderSynchronizationCompletedEventArgs> folderSynchronizationCompletedObserver)
            : base(
                  inboundConnectionConnector,
                  uiDispatcher,
                  accountSettingsService,
                  logger,
                  inboundConnection,
                  commandFactory,
                  stateChangedObservable,
                  recentMessagesCreatedObservable,
                  folderSynchronizationCompletedObserver)
        {
            this.idleListener = idleListener;
        }

        /// <summary>
        /// Spooler thread worker method. First Execute all mail specific tasks (<see cref="ITask"/>)
        /// If no tasks forced wake up (<see cref="priorityQueue"/> is empty) then enter idle. Enqueue new
        /// task or dequeue NewMessageArrived message will wake up from idle.
        /// </summary>
        /// <param name="data">thread data params, not used in this type</param>
        protected override void ThreadWorker(object data)
        {
            logger.Log(LogType.Information, $"Spooler thread started");

            try
            {
                while (!deactivationTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        ExecuteQueueTasks();

                        if (!deactivationTokenSource.IsCancellationRequested)
                        {
                            // client/account running and there is no more task to execute
                            // then enter idle
                            if (inboundConnection.Status == RemoteConnectionStatus.Authenticated && IdleFolderId > 0)
                            {
                                if (!EnterIdle())
                                {
                                    // Server does not support Idle. In order not to load network and CPU
                                    // wait until spooler is woken up by external event (eg task added to queue)
                                    WakeUpWhenMailTaskIsAvailable();
                                }
                            }
                            else if (inboundConnection.Status != RemoteConnectionStatus.Authenticated)
                            {
                                // some network error ocurred re-establish connection
                                EnterReconnectionLoop();
                            }
                            else
                            {
                                // If there are not task and we are not in idle (IdleFolderId == 0)
                                // then wait until spooler is woken up by external event (eg task added to queue)
                                WakeUpWhenMailTaskIsAvailable();
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        logger.LogException(exc);
                    }
                }
            }
            finally
            {
                logger.Log(LogType.Information, "Disconnecting Inbound Connection");
                inboundConnection.Disconnect();
            }

            logger.Log(LogType.Information, $"Exit spooler thread");
        }

        /// <summary>
        /// Enters IDLE, if server supports it. Idle ends when cancel idle token is cancelled,
        /// or deactivation token is cancelled. Send DONE for all other reasons.
        /// </summary>
        /// <returns>false is server does not support IDLE</returns>
        private bool EnterIdle()
        {
            // Each idle gets a fresh token source under the lock, so a cancel from Enqueue races
            // neither with the dispose nor with a stale token.
            lock (syncRoot)
            {
                idleCancellationTokenSource?.Dispose();
                idleCancellationTokenSource = new CancellationTokenSource();

                if (priorityQueue.Count > 0)
                {
                    // work was queued before this idle began; run it instead of waiting for server push
                    return true;
                }
            }

            logger.Log(LogType.Development, $"ImapSpool enter idle");
            var result = idleListener.StartListening(IdleFolderId, IdleCancellationToken, DeactivationToken);
            logger.Log(LogType.Development, $"ImapSpool exit idle");
            return result;
        }

        private void WakeUpWhenMailTaskIsAvailable()
        {
            logger.Log(LogType.Development, $"Spooler thread Monitor.Wait");
            lock (syncRoot)
            {
                // The loop guards against spurious wake-ups; it returns only once a task is queued
                // or deactivation starts.
                while (priorityQueue.Count == 0 && !deactivationTokenSource.IsCancellationRequested)
                {
                    System.Threading.Monitor.Wait(syncRoot);
                }
            }
            logger.Log(LogType.Development, $"Spooler thread woked up");
        }

        /// <summary>
        /// Cancelling the idle token ends IDLE so newly queued work runs without waiting for server
        /// push.
        /// </summary>
        private void CancelIdle()
        {
            lock (syncRoot)
            {
                idleCancellationTokenSource?.Cancel();
            }
        }

        private CancellationToken IdleCancellationToken
        {
            get
            {
                return idleCancellationTokenSource.Token;
            }
        }

        /// <summary>
        /// Every queue change also breaks idle, otherwise the task would wait until the server sent
        /// something.
        /// </summary>
        internal override void Enqueue(MailTask spoolerTask)
        {
            base.Enqueue(spoolerTask);
            this.CancelIdle();
        }

        internal override void Prepend(MailTask spoolerTask)
        {
            base.Prepend(spoolerTask);
            this.CancelIdle();
        }

        internal override void InsertAfter(MailTask spoolerTaskToInsertAfter, MailTask spoolerTaskToInsert)
        {
            base.InsertAfter(spoolerTaskToInsertAfter, spoolerTaskToInsert);
            this.CancelIdle();
        }
    }
}

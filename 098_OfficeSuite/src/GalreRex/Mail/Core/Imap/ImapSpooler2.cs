/*
 * Wraps an IMAP account spooler so main-thread callers can drive it while all of its work runs on
 * a dedicated spooler context thread. ActivateAsync starts that thread, builds the account through
 * the factory on it, wires the account's events and starts command processing. DeactivateAsync
 * destroys the account on the same thread, unhooks the events and stops the thread. Between the
 * two, the folder-id setters and ExecuteCommandAsync send work through
 * ExecuteOnImapSpoolerThreadAsync, which checks isActive under activationLock. Status changes
 * raised by the account are copied under syncRoot and raised again as this object's own change
 * events, but only when the value actually differs.
 */
namespace OfficeSuite.Mail.Core.Imap
{
    using System.Reactive.Disposables;
using CompositeDisposable = System.Reactive.Disposables.CompositeDisposable;
    using QuareFen;
    using QuareFen.Core.Contracts.Interfaces;
    using OfficeSuite.Mail.Core.EventArguments;
    using OfficeSuite.Mail.Core.Interfaces;
    using OfficeSuite.Mail.Core.Threading;
    using OfficeSuite.Framework;
    using OfficeSuite.Organizer.Common;
    using OfficeSuite.Organizer.Common.EventArguments;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Core.EventArguments;
    using OfficeSuite.Organizer.Core.Enums;
    using OfficeSuite.Organizer.Core.Sync.Commands;
    using OfficeSuite.Organizer.Core.Sync.Dispatching;
    using OfficeSuite.Organizer.Core.Tasks;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using ILogger = OfficeSuite.Framework.ILogger;
    using IDispatcher = OfficeSuite.Organizer.Common.Interfaces.IDispatcher;

    internal class ImapSpooler2 : IImapSpooler
    {
        /// <summary>
        /// Message of the InvalidOperationException thrown by the dispatch helpers while inactive;
        /// the folder-id setters ignore exactly that exception type.
        /// </summary>
        private const string spoolerNotRunningExceptionMessage = "ImapSpooler2 is not active";
        private readonly string name;
        /// <summary>
        /// Called once per activation, on the spooler thread, with that activation's shutdown
        /// token.
        /// </summary>
        private readonly Func<CancellationToken, IImapAccountSpooler> synchronizationAccountFactory;
        private readonly IDispatcher mainThreadDispatcher;
        private readonly IImapSpoolerContextThread imapSpoolerDispatcher;
        private readonly IObservable<SpoolerFolderSynchronizationCompleted> folderSynchronizationCompletedObservable;
        private readonly CompositeDisposable subscriptions = new();
        private readonly ILogger logger;

        /// <summary>
        /// Assigned and cleared only inside delegates run on the spooler thread. It is null before
        /// the queued activation delegate builds it and after deactivation; ExecuteCommandAsync
        /// turns null into a canceled task.
        /// </summary>
        private IImapAccountSpooler synchronizationAccount;

        /// <summary>
        /// Read and written only while activationLock is held; it is set after the context thread
        /// starts and cleared first thing in DeactivateAsync.
        /// </summary>
        private bool isActive = false;
        /// <summary>
        /// Replaced on every activation, so a token canceled by an earlier DeactivateAsync does not
        /// cancel the next run.
        /// </summary>
        private CancellationTokenSource shutdownTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Single permit that serializes activation, deactivation and the isActive check in each
        /// dispatch.
        /// </summary>
        private readonly SemaphoreSlim activationLock = new(1);

        /// <summary>
        /// Guards operationStatus and networkStatus, which are written from the spooler thread but
        /// can be read from any thread.
        /// </summary>
        private object syncRoot = new object();
        private OperationStatus operationStatus;
        private NetworkStatus networkStatus;
        /// <summary>
        /// Main-thread copy; -1 until a folder is set. It is pushed to the account on change and
        /// copied again on each activation.
        /// </summary>
        private int selectedFolderId = -1;

        public ImapSpooler2(string name, Func<CancellationToken, IImapAccountSpooler> synchronizationAccountFactory, IDispatcher mainThreadDispatcher, IImapSpoolerContextThread imapSpoolerDispatcher, IObservable<SpoolerFolderSynchronizationCompleted> folderSynchronizationCompletedObservable, ILogger logger)
        {
            this.name = name;
            this.synchronizationAccountFactory = synchronizationAccountFactory;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.imapSpoolerDispatcher = imapSpoolerDispatcher;
            this.folderSynchronizationCompletedObservable = folderSynchronizationCompletedObservable;
            this.logger = logger;
        }

        /// <summary>
        /// Main thread only.
        /// </summary>
        public int SelectedFolderId
        {
            get
            {
                this.mainThreadDispatcher.VerifyAccess();
                return this.selectedFolderId;
            }

            set
            {
                this.mainThreadDispatcher.VerifyAccess();
                // An unchanged value skips the cross-thread dispatch entirely.
                if (value == this.selectedFolderId)
                {
                    return;
                }

                this.selectedFolderId = value;

                // Fire-and-forget. If the spooler is inactive, the InvalidOperationException is
                // ignored and the value stays only in the field until ActivateAsync copies it to
                // the new account.
                this.ExecuteOnImapSpoolerThreadAsync(() => this.synchronizationAccount.SelectedFolderId = value, default).Forget(this.logger, options => options.Ignore<InvalidOperationException>());
            }
        }

        /// <summary>
        /// Holds the lock only while checking isActive and queuing the action, and awaits the
        /// queued task after releasing it, so a long action never keeps DeactivateAsync from taking
        /// the lock. When inactive it throws, and the finally block still releases the permit.
        /// </summary>
        private async Task ExecuteOnImapSpoolerThreadAsync(Action action, CancellationToken cancellationToken)
        {
            Task actionInvokeTask = null;
            await this.activationLock.WaitAsync(cancellationToken);
            try
            {
                if (this.isActive)
                {
                    actionInvokeTask = this.imapSpoolerDispatcher.InvokeAsync(action, cancellationToken);
                }
                else
                {
                    throw new InvalidOperationException(spoolerNotRunningExceptionMessage);
                }
            }
            finally
            {
                _ = this.activationLock.Release();
            }

            await actionInvokeTask;
        }

        /// <summary>
        /// Same gating as the Action overload, for an async delegate with a result; the returned
        /// task completes with the delegate's result.
        /// </summary>
        private async Task<TResult> ExecuteOnImapSpoolerThreadAsync<TResult>(Func<Task<TResult>> action, CancellationToken cancellationToken)
        {
            Task<TResult> actionInvokeTask = null;
            await this.activationLock.WaitAsync(cancellationToken);
            try
            {
                if (this.isActive)
                {
                    actionInvokeTask = this.imapSpoolerDispatcher.InvokeAsync(action, cancellationToken);
                }
                else
                {
                    throw new InvalidOperationException(spoolerNotRunningExceptionMessage);
                }
            }
            finally
            {
                _ = this.activationLock.Release();
            }

            return await actionInvokeTask;
        }

        /// <summary>
        /// Same gating for an async delegate without a result.
        /// </summary>
        private async Task ExecuteOnImapSpoolerThreadAsync(Func<Task> action, CancellationToken cancellationToken)
        {
            Task actionInvokeTask = null;
            await this.activationLock.WaitAsync(cancellationToken);
            try
            {
                if (this.isActive)
                {
                    actionInvokeTask = this.imapSpoolerDispatcher.InvokeAsync(action, cancellationToken);
                }
                else
                {
                    throw new InvalidOperationException(spoolerNotRunningExceptionMessage);
                }
            }
            finally
            {
                _ = this.activationLock.Release();
            }

            await actionInvokeTask;
        }

        /// <summary>
        /// Main-thread copy of the inbox folder, -1 until set; handled the same way as
        /// selectedFolderId.
        /// </summary>
        private int inboxFolderId = -1;

        public int InboxFolderId
        {
            get
            {
                this.mainThreadDispatcher.VerifyAccess();
                return this.inboxFolderId;
            }

            set
            {
                this.mainThreadDispatcher.VerifyAccess();
                if (value == this.inboxFolderId)
                {
                    return;
                }

                this.inboxFolderId = value;

                this.ExecuteOnImapSpoolerThreadAsync(() => this.synchronizationAccount.InboxFolderId = value, default).Forget(this.logger, options => options.Ignore<InvalidOperationException>());
            }
        }

        /// <summary>
        /// Always reads the current source, so after ActivateAsync swaps sources it yields the new
        /// token.
        /// </summary>
        private CancellationToken ShutdownToken => this.shutdownTokenSource.Token;

        public async Task ActivateAsync(CancellationToken cancellationToken)
        {
            // Disposing the old source and creating a new one before waiting for the lock gives
            // this activation a fresh, uncanceled token.
            this.shutdownTokenSource?.Dispose();
            this.shutdownTokenSource = new CancellationTokenSource();
            await this.activationLock.WaitAsync(this.ShutdownToken);
            try
            {
                // The thread is started before isActive becomes true, so no dispatch can pass the
                // check while the thread is not yet running.
                await this.imapSpoolerDispatcher.StartAsync();
                this.isActive = true;
#pragma warning disable MSL_EX006 // Methods should propagate cancellationToken
                // Queued but not awaited, so ActivateAsync returns before the account exists.
                // Commands arriving in that window see a null account and get a canceled task.
                this.imapSpoolerDispatcher.InvokeAsync(async () =>
                {
                    this.logger.LogInfo($"{this.name} synchronizationAccount.StartProcessingCommands started");
                    this.synchronizationAccount = this.synchronizationAccountFactory(this.ShutdownToken);
                    await this.synchronizationAccount.StartAsync();
                    // The handlers are attached only after the account's StartAsync has completed.
                    this.synchronizationAccount.NetworkStatusChanged += this.SynchronizationAccount_NetworkStatusChanged;
                    this.synchronizationAccount.OperationStatusChanged += this.SynchronizationAccount_OperationStatusChanged;
                    this.synchronizationAccount.AuthenticationError += this.SynchronizationAccount_AuthenticationError;
                    this.synchronizationAccount.CertificateValidationError += this.SynchronizationAccount_CertificateValidationError;
                    // Stored in subscriptions so DeactivateAsync can dispose it with Clear.
                    this.subscriptions.Add(this.folderSynchronizationCompletedObservable.Subscribe(this.OnFolderSynchronizationCompleted));

                    // Caching the value here was requested because of the fact that between the moment SelectedFolderId and InboxFolderId are set and the moment the IImapAccountSpooler is actually built,
                    // used to take place a sync iteration which would take into account the wrong folders.
                    this.mainThreadDispatcher.InvokeAsync(() =>
                    {
                        // The property getters verify main-thread access, which is why both values
                        // are read inside this main-thread invocation and then handed back to the
                        // spooler thread.
                        int localInboxFolderId = this.InboxFolderId;
                        int localSelectedFolderId = this.SelectedFolderId;
                        _ = this.imapSpoolerDispatcher.InvokeAsync(() =>
                        {
                            this.synchronizationAccount.SelectedFolderId = localSelectedFolderId;
                            this.synchronizationAccount.InboxFolderId = localInboxFolderId;
                        }, CancellationToken.None);
                    }).Forget(this.logger);
                    // Awaited until the account's command processing returns; only then is the
                    // completion line logged.
                    await this.synchronizationAccount.StartProcessingCommands(this.ShutdownToken);
                    this.logger.LogInfo($"{this.name} synchronizationAccount.StartProcessingCommands completed");
                }, this.ShutdownToken).Forget(this.logger);
#pragma warning restore MSL_EX006 // Methods should propagate cancellationToken
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // Released in every case, including when starting the thread or queuing throws.
                _ = this.activationLock.Release();
            }
        }

        /// <summary>
        /// Builds fresh event args carrying only the certificate info, with this object as the
        /// sender.
        /// </summary>
        private void SynchronizationAccount_CertificateValidationError(object sender, CertificateValidationErrorEventArgs e)
        {
            // When the user wants to ignore a trusted certificate he must manually restart the sync process by setting first the NetworkStatus on Offline and then back to Online.
            this.NetworkStatus = NetworkStatus.Offline;
            this.CertificateValidationError?.Invoke(this, new CertificateValidationErrorEventArgs(e.CertificateInfo));
        }

        /// <summary>
        /// Forces offline first, so subscribers see the offline status before the error, then
        /// forwards the original args unchanged.
        /// </summary>
        private void SynchronizationAccount_AuthenticationError(object sender, AuthenticationErrorEventArgs e)
        {
            this.NetworkStatus = NetworkStatus.Offline;
            this.AuthenticationError?.Invoke(this, e);
        }

        private void SynchronizationAccount_OperationStatusChanged(object sender, EventArgs e)
        {
            // Asserts that account events arrive on the spooler thread. When the account is null,
            // the status falls back to Idle.
            this.imapSpoolerDispatcher.VerifyAccess();
            this.OperationStatus = this.synchronizationAccount?.OperationStatus ?? OperationStatus.Idle;
        }

        private void SynchronizationAccount_NetworkStatusChanged(object sender, EventArgs e)
        {
            this.imapSpoolerDispatcher.VerifyAccess();
            // Same pattern; a null account maps to Offline.
            this.NetworkStatus = this.synchronizationAccount?.NetworkStatus ?? NetworkStatus.Offline;
        }

        /// <summary>
        /// The getter locks so a read from any thread sees the last value written by the spooler
        /// thread.
        /// </summary>
        public OperationStatus OperationStatus
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.operationStatus;
                }
            }

            private set
            {
                // The value is compared and stored under the lock, but the event is raised after
                // the lock is released, so handler code never runs while syncRoot is held.
                bool valueChanged = false;
                lock (this.syncRoot)
                {
                    if (!this.operationStatus.Equals(value))
                    {
                        valueChanged = true;
                        this.operationStatus = value;
                    }
                }

                if (valueChanged)
                {
                    this.OperationStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Same locking pattern as OperationStatus, but compared with != instead of Equals.
        /// </summary>
        public NetworkStatus NetworkStatus
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.networkStatus;
                }
            }

            // The event fires on the calling thread: the spooler thread for account changes, or
            // whichever thread raised the certificate or authentication error.
            private set
            {
                bool valueChanged = false;
                lock (this.syncRoot)
                {
                    if (this.networkStatus != value)
                    {
                        valueChanged = true;
                        this.networkStatus = value;
                    }
                }

                if (valueChanged)
                {
                    this.NetworkStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Tears down the current activation: rejects new dispatches, cancels the shutdown token,
        /// destroys the account on the spooler thread, then stops that thread. Exceptions are
        /// logged or swallowed rather than propagated.
        /// </summary>
        public async Task DeactivateAsync(CancellationToken cancellationToken)
        {
            await this.activationLock.WaitAsync(this.ShutdownToken);
            try
            {
                // Clearing the flag first makes any later dispatch throw. Canceling the token ends
                // the account's command processing and becomes the token used for the canceled
                // command tasks.
                this.isActive = false;
                this.shutdownTokenSource?.Cancel();

#pragma warning disable MSL_EX006 // Methods should propagate cancellationToken
                // Watchdog that logs an error if deactivation stalls: first after 10 s, then every
                // 13 s (a 3 s wait plus the next 10 s), for example at 10 s, 23 s and 36 s, until
                // it is canceled.
                var loggingTaskCancellationTokenSource = new CancellationTokenSource();
                Task.Run(async () =>
                {
                    try
                    {
                        while (true)
                        {
                            await Task.Delay(10000, loggingTaskCancellationTokenSource.Token);
                            // Skips the log if cancellation lands just as the delay completes.
                            if (!loggingTaskCancellationTokenSource.IsCancellationRequested)
                            {
                                this.logger.LogError($"{this.name} ImapSpooler2.Deactivate blocked for too long");
                            }

                            await Task.Delay(3000, loggingTaskCancellationTokenSource.Token);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    finally
                    {
                        // The watchdog disposes its own source when it exits, which is why the
                        // Cancel call below guards against ObjectDisposedException.
                        loggingTaskCancellationTokenSource?.Dispose();
                    }
                }).Forget(this.logger);

                using var performanceMonitor = new PerformanceMonitor(this.logger, $"{this.name} ImapSpooler2 Deactivate");
                // CancellationToken.None is used because ShutdownToken is already canceled and
                // would prevent the teardown from running.
                await this.imapSpoolerDispatcher.InvokeAsync(async () =>
                {
                    // Note: Executed on SpoolerConextThread
                    if (this.synchronizationAccount != null)
                    {
                        // The field is cleared before DestroyAsync, so any command dispatched
                        // meanwhile sees null and gets a canceled task.
                        IImapAccountSpooler synchronizationAccountLocal = this.synchronizationAccount;
                        this.synchronizationAccount = null;

                        // Puts the SynchronizationAccount in a state where it cannot be used anymore.
                        await synchronizationAccountLocal.DestroyAsync();

                        // The handlers are unhooked only after DestroyAsync, so status events
                        // raised during destruction still reach this object.
                        synchronizationAccountLocal.OperationStatusChanged -= this.SynchronizationAccount_OperationStatusChanged;
                        synchronizationAccountLocal.NetworkStatusChanged -= this.SynchronizationAccount_NetworkStatusChanged;
                        synchronizationAccountLocal.AuthenticationError -= this.SynchronizationAccount_AuthenticationError;
                        synchronizationAccountLocal.CertificateValidationError -= this.SynchronizationAccount_CertificateValidationError;
                    }

                    // CompositeDisposable.Clear disposes the folder-completion subscription and
                    // leaves the collection usable for the next activation.
                    this.subscriptions.Clear();
                }, CancellationToken.None);

                try
                {
                    // Cancel the logging task so it doesn't log anything about slow Deactivate.
                    loggingTaskCancellationTokenSource.Cancel();
                }
                catch (ObjectDisposedException)
                {
                    // We are very likely not hitting this race condition here (see StopAsync)
                }

                // The thread is stopped only after the account has been destroyed on it.
                await this.imapSpoolerDispatcher.StopAsync();
#pragma warning restore MSL_EX006 // Methods should propagate cancellationToken
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Any other exception is logged and not rethrown, and the permit is still
                // released.
                this.logger.LogError(ex);
            }
            finally
            {
                _ = this.activationLock.Release();
            }
        }

        /// <summary>
        /// Dispatch is gated by ShutdownToken, while the caller's token is passed only to the
        /// account's queue. The returned task is the account's queue task, forwarded through the
        /// dispatcher.
        /// </summary>
        public Task ExecuteCommandAsync<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default)
                    where TCommand : class, ICommand
        {
#pragma warning disable MSL_EX006 // Methods should propagate cancellationToken
            return this.ExecuteOnImapSpoolerThreadAsync(() =>
            {
                // Return a Task canceled task if synchronizationAccount is null (i.e. If ImapSpooler2 is de-activated)
                return this.synchronizationAccount == null ? Task.FromCanceled(this.ShutdownToken) : this.synchronizationAccount.AddCommandToQueue(command, priority, cancellationToken);
            }, this.ShutdownToken);
#pragma warning restore MSL_EX006 // Methods should propagate cancellationToken
        }

        /// <summary>
        /// Result-returning variant; a deactivated spooler yields a canceled Task&lt;TResult&gt;.
        /// </summary>
        public Task<TResult> ExecuteCommandAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default)
            where TCommand : class, ICommand<TResult>
        {
#pragma warning disable MSL_EX006 // Methods should propagate cancellationToken
            return this.ExecuteOnImapSpoolerThreadAsync(() =>
            {
                // Return a Task canceled task if synchronizationAccount is null (i.e. If ImapSpooler2 is de-activated)
                return this.synchronizationAccount == null ? Task.FromCanceled<TResult>(this.ShutdownToken) : this.synchronizationAccount.AddCommandToQueue<TCommand, TResult>(command, priority, cancellationToken);
            }, this.ShutdownToken);
#pragma warning restore MSL_EX006 // Methods should propagate cancellationToken
        }

        /// <summary>
        /// Called for each item the folder-completion observable emits during an activation; it
        /// re-raises the item with this object as the sender.
        /// </summary>
        protected virtual void OnFolderSynchronizationCompleted(SpoolerFolderSynchronizationCompleted eventArgs)
        {
            this.FolderSynchronizationCompleted?.Invoke(this, eventArgs);
        }

        public event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError;

        public event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;

        public event EventHandler<SpoolerFolderSynchronizationCompleted> FolderSynchronizationCompleted;

        public event EventHandler<CalendarItemReceivedEventArgs> CalendarItemReceived;

        /// <summary>
        /// Public entry point that lets other code raise CalendarItemReceived through this spooler.
        /// </summary>
        public void RaiseCalendarReceived(CalendarItemReceivedEventArgs eventArgs)
        {
            this.CalendarItemReceived?.Invoke(this, eventArgs);
        }

        public event EventHandler<EventArgs> NetworkStatusChanged;

        public event EventHandler<EventArgs> OperationStatusChanged;

        public event EventHandler<SpoolerErrorEventArgs> Error;
    }
}

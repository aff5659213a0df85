/*
 * Provides the shared state and lifecycle for an account: network, operation, server-busy and
 * offline status properties that raise change events, and an online/offline switch that starts and
 * stops remote services. Most status properties require the main thread and check it through the
 * dispatcher. Events that derived classes buffer are delivered on that thread by a
 * MainThreadEventsScheduler, which hands each one to the abstract RaiseEvent. GoOnlineAsync runs
 * OnGoingOnlineAsync, StartRemoteServicesAsync and then OnWentOnlineAsync, and GoOfflineAsync runs
 * the mirror sequence; one semaphore serializes both switches. Remote work is registered through
 * TrackRemoteServiceOperation, so stopping can cancel it and wait for it.
 */
using QuareFen.Telemetry;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace OfficeSuite.Organizer.Core.Accounts
{
    public abstract class AccountBase : IDisposable
    {
        #region fields

        protected readonly ILogger logger;
        protected readonly IGlobalSettings globalSettings;
        protected readonly IDispatcher mainThreadDispatcher;
        protected readonly IAccountSettingsService accountSettingsService;
        /// <summary>
        /// Holds events that derived classes buffer and reports them in batches through
        /// EventsAvailable; the handler checks dispatcher access, so those batches must arrive on
        /// the main thread.
        /// </summary>
        private readonly MainThreadEventsScheduler mainThreadEventsScheduler;
        private string accountTypeText;
        /// <summary>
        /// Set by StartRemoteServicesAsync, then disposed and cleared by StopRemoteServicesAsync;
        /// TrackRemoteServiceOperation calls into it, so remote operations must be tracked between
        /// a start and the following stop.
        /// </summary>
        private AsyncOperationsTracker remoteServiceAsyncOperationsTracker;
        private bool isRemoteServicesRunning;
        private NetworkFailureReason lastNetworkFailureReason;
        private NetworkStatus networkStatus;
        private OperationStatus operationStatus;
        private bool isOnline;
        private bool disposedValue;
        public event EventHandler<EventArgs> NetworkStatusChanged;
        public event EventHandler<EventArgs> OperationStatusChanged;
        public event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;
        public event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError;
        public event EventHandler<EventArgs> IsOnlineChanged;
        public event EventHandler<EventArgs> ServerBusyChanged;
        /// <summary>
        /// Serializes starting and stopping remote services; the running flag is checked before and
        /// after waiting, so a caller that queued behind another finds the work already done and
        /// does nothing.
        /// </summary>
        private readonly SemaphoreSlim remoteServicesAsyncLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Shared by GoOnlineAsync and GoOfflineAsync, so the two transitions never overlap.
        /// </summary>
        private readonly SemaphoreSlim onlineOfflineAsyncLock = new SemaphoreSlim(1, 1);
        private readonly List<string> knownUntrustedCertificates = new List<string>();
        /// <summary>
        /// Remains NoConnectionAttempt until GoOfflineAsync records a reason.
        /// </summary>
        private OfflineReason offlineReason = OfflineReason.NoConnectionAttempt;
        private ServerBusy serverBusy;

        #endregion

        #region methods
		#region constructors

        protected AccountBase(
            ILogger logger,
            IDispatcher mainThreadDispatcher,
            IGlobalSettings settings,
            Account account,
            IAccountSettingsService accountSettingsService,
            IEventsBuffer eventsBuffer,
            IAccountRemoteItemIdMapProvider remoteItemIdMapProvider)
        {
            Account = account;
            this.logger = logger;
            globalSettings = settings;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.accountSettingsService = accountSettingsService;
            RemoteItemIdMapProvider = remoteItemIdMapProvider;
            Account = account;
            accountTypeText = GetType().Name;
            // The scheduler gets the main-thread dispatcher and the shared events buffer, and each
            // batch it reports goes through RaiseEventInternal.
            mainThreadEventsScheduler = new MainThreadEventsScheduler(mainThreadDispatcher, eventsBuffer);
            mainThreadEventsScheduler.EventsAvailable += ObservableDataRepositoryEventsManager_EventsAvailable;
        }

        private void ObservableDataRepositoryEventsManager_EventsAvailable(object sender, IReadOnlyList<object> events)
        {
            // Events are raised one at a time in buffer order. An exception from one event is
            // logged inside RaiseEventInternal, so the rest of the batch is still raised.
            mainThreadDispatcher.VerifyAccess();

            for (int i = 0; i < events.Count; i++)
            {
                var _event = events[i];
                RaiseEventInternal(_event);
            }
        }
		#endregion

		#region properties

        public Account Account { get; }

        public IAccountRemoteItemIdMapProvider RemoteItemIdMapProvider { get; }

        public virtual string DisplayName { get; set; }

        public abstract ProtocolType ProtocolType { get; }

        public NetworkFailureReason LastNetworkFailureReason
        {
            get
            {
                mainThreadDispatcher.VerifyAccess();

                return lastNetworkFailureReason;
            }
            protected set
            {
                mainThreadDispatcher.VerifyAccess();

                if (lastNetworkFailureReason != value)
                {
                    lastNetworkFailureReason = value;
                }
            }
        }

        public NetworkStatus NetworkStatus
        {
            get
            {
                mainThreadDispatcher.VerifyAccess();

                return networkStatus;
            }
            protected set
            {
                mainThreadDispatcher.VerifyAccess();

                if (networkStatus != value)
                {
                    // Leaving HostUnreachable clears an AuthenticationFailed reason. Example: the
                    // status is HostUnreachable, the reason is AuthenticationFailed, and the
                    // status is set to any other value, so the reason becomes None and then
                    // NetworkStatusChanged fires. Moving into HostUnreachable from another status
                    // keeps the reason.
                    if (networkStatus == NetworkStatus.HostUnreachable &&
                        LastNetworkFailureReason == NetworkFailureReason.AuthenticationFailed)
                    {
                        LastNetworkFailureReason = NetworkFailureReason.None;
                    }

                    networkStatus = value;
                    // Handlers run synchronously on the main thread, after the new value is
                    // stored, and only when the value actually changed.
                    NetworkStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public OperationStatus OperationStatus
        {
            get
            {
                mainThreadDispatcher.VerifyAccess();

                return operationStatus;
            }
            protected set
            {
                mainThreadDispatcher.VerifyAccess();

                if (operationStatus != value)
                {
                    operationStatus = value;
                    OperationStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// The failure reason is set before the event is raised, so handlers that read
        /// LastNetworkFailureReason already see AuthenticationFailed; the setter checks dispatcher
        /// access, so this must be called on the main thread.
        /// </summary>
        protected void OnAuthenticationError(AuthenticationErrorEventArgs e)
        {
            LastNetworkFailureReason = NetworkFailureReason.AuthenticationFailed;
            AuthenticationError?.Invoke(this, e);
        }

        /// <summary>
        /// The failure reason is set to CertificateValidationFailed before handlers run, and this
        /// too must be called on the main thread.
        /// </summary>
        protected void OnCertificateValidationError(CertificateValidationErrorEventArgs e)
        {
            LastNetworkFailureReason = NetworkFailureReason.CertificateValidationFailed;
            CertificateValidationError?.Invoke(this, e);
        }
        #endregion

        #region 

        protected bool IsDisposed => disposedValue;

        /// <summary>
        /// Runs the action inline when already on the main thread. Otherwise it queues the action
        /// through InvokeAsync without awaiting it, so the caller continues before the action runs.
        /// </summary>
        protected void DispatcherInvokeIfNecessary(Action action)
        {
            if (mainThreadDispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                mainThreadDispatcher.InvokeAsync(action);
            }
        }

        /// <summary>
        /// After disposal, events are dropped instead of buffered.
        /// </summary>
        protected void AddToEventsBuffer(object _event)
        {
            if (!IsDisposed)
            {
                mainThreadEventsScheduler.AddToEventsBuffer(_event);
            }
        }

        /// <summary>
        /// Asks the scheduler to deliver what is buffered, and does nothing once disposed.
        /// </summary>
        protected void ExecuteBufferedEvents()
        {
            if (!IsDisposed)
            {
                mainThreadEventsScheduler.ExecuteBufferedEvents();
            }
        }

        protected abstract Task SyncFolderServerToClient(ulong folderId, Enums.ExecutionPriority executionPriority, CancellationToken cancellationToken);

        /// <summary>
        /// Events that arrive after disposal are skipped. An exception from RaiseEvent is logged
        /// and swallowed, so the batch loop in the EventsAvailable handler keeps going.
        /// </summary>
        private void RaiseEventInternal(object _event)
        {
            if (!IsDisposed)
            {
                try
                {
                    RaiseEvent(_event);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            }
        }

        protected abstract void RaiseEvent(object currentEvent);

        public event EventHandler<EventArgs> OfflineReasonChanged;

        /// <summary>
        /// This property does not check dispatcher access, unlike the other status properties. Its
        /// change event fires before the debug log entry is written.
        /// </summary>
        public OfflineReason OfflineReason
        {
            get => offlineReason;
            protected set
            {
                if (offlineReason != value)
                {
                    offlineReason = value;
                    OfflineReasonChanged?.Invoke(this, EventArgs.Empty);
                    logger.LogDebug($"{accountTypeText}: OfflineReason changed: {offlineReason}");
                }
            }
        }

        /// <summary>
        /// True when this account's Guid equals the local-account Guid in global settings;
        /// GoOfflineAsync leaves such an account unchanged.
        /// </summary>
        public bool IsLocal
        {
            get
            {
                var localAccountGuid = globalSettings.LocalAccountGuid;
                return localAccountGuid == Account.Guid;
            }
        }

        public bool IsTemp
        {
            get
            {
                var tempAccountGuid = globalSettings.TempAccountGuid;
                return tempAccountGuid == Account.Guid;
            }
        }

        /// <summary>
        /// Read from the per-account settings on every access rather than cached.
        /// </summary>
        public ServerProviderType ServerProviderType
        {
            get
            {
                return accountSettingsService.GetValue<ServerProviderType>(AccountSettingsDefinitions.ServerProviderType);
            }
        }

        /// <summary>
        /// Double-checked: the unlocked test skips the semaphore when services already run, and the
        /// test under the lock stops two queued callers from starting them twice.
        /// </summary>
        protected async Task StartRemoteServicesAsync(CancellationToken cancellationToken)
        {
            mainThreadDispatcher.VerifyAccess();

            if (!isRemoteServicesRunning)
            {
                await remoteServicesAsyncLock.WaitAsync(cancellationToken);
                try
                {
                    remoteServiceAsyncOperationsTracker = new AsyncOperationsTracker();

                    if (!isRemoteServicesRunning)
                    {
                        // The running flag is set only after OnStartingRemoteServicesAsync
                        // completes; if that hook throws, the flag stays false and the finally
                        // still releases the semaphore.
                        await OnStartingRemoteServicesAsync(cancellationToken);
                        isRemoteServicesRunning = true;
                        await OnStartedRemoteServicesAsync(cancellationToken);
                    }
                }
                finally
                {
                    remoteServicesAsyncLock.Release();
                }
            }
        }

        protected virtual Task OnStartingRemoteServicesAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnStartedRemoteServicesAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        protected async Task StopRemoteServicesAsync(CancellationToken cancellationToken)
        {
            mainThreadDispatcher.VerifyAccess();

            if (isRemoteServicesRunning)
            {
                await remoteServicesAsyncLock.WaitAsync(cancellationToken);
                try
                {
                    if (isRemoteServicesRunning)
                    {
                        // WaitAllForCompletion first cancels every tracked operation and then
                        // waits for it, and the stopping hook runs at the same time rather than
                        // after that wait.
                        var remoteServerTasks = remoteServiceAsyncOperationsTracker.WaitAllForCompletion(cancellationToken);
                        var stopServicesTask = OnStoppingRemoteServicesAsync(cancellationToken);
                        try
                        {
                            // Cancellation is swallowed and any other failure is logged, so a
                            // failed or cancelled wait still clears the running flag and runs
                            // OnStoppedRemoteServicesAsync.
                            await Task.WhenAll(remoteServerTasks, stopServicesTask);
                        }
                        catch (OperationCanceledException)
                        {

                        }
                        catch (Exception e)
                        {
                            logger.LogError(e);
                        }

                        isRemoteServicesRunning = false;
                        await OnStoppedRemoteServicesAsync(cancellationToken);
                    }
                }
                finally
                {
                    // The tracker is disposed even when a stop hook throws;
                    // StartRemoteServicesAsync creates a new one on the next start.
                    remoteServiceAsyncOperationsTracker.Dispose();
                    remoteServiceAsyncOperationsTracker = null;
                    remoteServicesAsyncLock.Release();
                }
            }
        }

        /// <summary>
        /// The operation gets a token linked to the tracker's shared source, which lets
        /// StopRemoteServicesAsync cancel it and wait for it; the calling member's name becomes its
        /// registry key.
        /// </summary>
        protected Task TrackRemoteServiceOperation(Func<CancellationToken, Task> operation, CancellationToken cancellationToken,
            [CallerMemberName] string callerMemberName = null)
        {
            return remoteServiceAsyncOperationsTracker.TrackAsync(operation, cancellationToken, callerMemberName);
        }

        protected Task<T> TrackRemoteServiceOperation<T>(Func<CancellationToken, Task<T>> operation, CancellationToken cancellationToken,
            [CallerMemberName] string callerMemberName = null)
        {
            return remoteServiceAsyncOperationsTracker.TrackAsync(operation, cancellationToken, callerMemberName);
        }

        protected virtual Task OnStoppedRemoteServicesAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnStoppingRemoteServicesAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public bool IsOnline
        {
            get => isOnline;
            set
            {
                if (isOnline != value)
                {
                    isOnline = value;
                    IsOnlineChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// The online check is repeated under the semaphore, so concurrent callers run the online
        /// sequence once.
        /// </summary>
        public async Task GoOnlineAsync(CancellationToken cancellationToken)
        {
            mainThreadDispatcher.VerifyAccess();

            {
                if (!IsOnline)
                {
                    await onlineOfflineAsyncLock.WaitAsync(cancellationToken);
                    try
                    {
                        if (!IsOnline)
                        {
                            await OnGoingOnlineAsync(cancellationToken);
                            await StartRemoteServicesAsync(cancellationToken);
                            await OnWentOnlineAsync(cancellationToken);
                            // IsOnline is set last, so IsOnlineChanged fires only after every step
                            // has succeeded; if a step throws, the account stays offline and the
                            // finally releases the semaphore.
                            IsOnline = true;
                        }
                    }
                    finally
                    {
                        onlineOfflineAsyncLock.Release();
                    }
                }
            }
        }

        protected virtual Task OnGoingOnlineAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnWentOnlineAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Accounts whose IsLocal is true are left unchanged. For any other account the reason is
        /// recorded even when it is already offline, so a later call can replace the reason.
        /// </summary>
        public async Task GoOfflineAsync(OfflineReason offlineReason, CancellationToken cancellationToken)
        {
            mainThreadDispatcher.VerifyAccess();

            {
                if (!IsLocal)
                {
                    OfflineReason = offlineReason;
                    if (IsOnline)
                    {
                        try
                        {
                            // The monitor covers both the wait for the semaphore and the offline
                            // steps, and is disposed when the try block ends.
                            using var performance = new PerformanceMonitor(logger, $"Account GoOfflineAsync: {DisplayName}");
                            await onlineOfflineAsyncLock.WaitAsync();
                            if (IsOnline)
                            {
                                // IsOnline is cleared before the hooks run, so IsOnlineChanged
                                // fires first and a hook that throws still leaves the account
                                // marked offline.
                                IsOnline = false;
                                await OnGoingOfflineAsync(cancellationToken);
                                await StopRemoteServicesAsync(cancellationToken);
                                await OnWentOfflineAsync(cancellationToken);
                            }
                        }
                        finally
                        {
                            onlineOfflineAsyncLock.Release();
                        }
                    }
                }
            }
        }

        public ServerBusy ServerBusy
        {
            get
            {
                mainThreadDispatcher.VerifyAccess();
                return serverBusy;
            }
            protected set
            {
                mainThreadDispatcher.VerifyAccess();
                if (serverBusy != value)
                {
                    serverBusy = value;
                    ServerBusyChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        protected virtual Task OnWentOfflineAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnGoingOfflineAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Its work is marshalled to the main thread because GoOfflineAsync and the ServerBusy
        /// setter both check dispatcher access. Spooler errors other than ServerNotFound and
        /// ServerBusy are ignored.
        /// </summary>
        protected void Spooler_Error(object sender, SpoolerErrorEventArgs e)
        {
            DispatcherInvokeIfNecessary(() =>
            {
                if (e.SpoolerError == SpoolerError.ServerNotFound)
                {
                    // The offline transition is not awaited; the returned task is passed to Forget
                    // together with the logger.
                    GoOfflineAsync(Enums.OfflineReason.ServerNotFound, CancellationToken.None).Forget(logger);
                }
                else if (e.SpoolerError == SpoolerError.ServerBusy)
                {
                    // The as cast stores null when Data is not a ServerBusy.
                    ServerBusy = e.Data as ServerBusy;
                }
            });
        }

        /// <summary>
        /// Sets the flag read by IsDisposed, which turns event buffering, delivery and raising into
        /// no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }


        public void Dispose()
        {
            Dispose(disposing: true);
        }

        #endregion
        #endregion
    }
}

/*
 * Runs a POP3 mail spooler that executes queued commands against one POP3 connection on its own
 * background thread. ActivateInternalAsync creates a fresh cancellation source, subscribes to
 * connection status and folder-sync notifications, and starts ThreadWorker. ExecuteCommandAsync
 * wraps each command in a task that PostInternal queues before waking the worker through signal.
 * Each worker cycle queues an inbox sync when nothing is pending, reconnects until authenticated
 * or cancelled, drains the queue, disconnects, then waits for deactivation, a new post or
 * AutoSyncTimeout milliseconds. DeactivateInternalAsync cancels, joins the thread, unsubscribes
 * and cancels leftover tasks; syncRoot guards the queue and current task, statusLock the two
 * status values.
 */
using System.Reactive.Disposables;
using CompositeDisposable = System.Reactive.Disposables.CompositeDisposable;
using MailKit;
using MailKit.Security;
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.EventArguments;
using OfficeSuite.Mail.Core.Exceptions;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

using OfficeSuite.Framework;
using IDispatcher = OfficeSuite.Organizer.Common.Interfaces.IDispatcher;
using ILogger = OfficeSuite.Framework.ILogger;
using IMailFolder = MailKit.IMailFolder;
using MimeMessage = MimeKit.MimeMessage;

namespace OfficeSuite.Mail.Core.Pop3;

internal class Pop3Spooler : IInboundSpooler, IMailSpooler
{
    /// <summary>
    /// Pause in milliseconds between failed connect attempts in EnterReconnectionLoop; the wait is
    /// cut short if deactivation is requested.
    /// </summary>
    private int ReconnectTimeoutMiliseconds { get; } = 2000;

    protected readonly Pop3Connection pop3Connection;
    /// <summary>
    /// Replaced with a new source on every activation; DeactivationToken reads it directly, so it
    /// must not be read before the first ActivateAsync, when the field is still null.
    /// </summary>
    protected CancellationTokenSource deactivationTokenSource;
    /// <summary>
    /// Every access in this class goes through syncRoot, since posting callers and the worker
    /// thread touch it concurrently.
    /// </summary>
    internal readonly SpoolerTaskQueue priorityQueue = new SpoolerTaskQueue();
    private Thread workerThread;
    private string name;
    /// <summary>
    /// Cleared first during deactivation, so commands posted from then on get an already-cancelled
    /// task instead of being queued.
    /// </summary>
    private OfficeSuite.Framework.AtomicBoolean activated = new OfficeSuite.Framework.AtomicBoolean(false);
    private readonly IInboundConnectionConnector inboundConnectionConnector;
    protected readonly IAccountSettingsService accountSettingsService;
    private readonly IDispatcher uiDispatcher;
    private readonly IObservable<SpoolerFolderSynchronizationCompleted> folderSynchronizationCompletedObservable;
    private readonly IMailAccountDbContext mailAccountDbContext;
    private readonly ICommandBus commandBus;
    private ICommandTask currentExecutionTask;
    protected readonly object syncRoot = new object();
    protected readonly object statusLock = new object();
    private readonly object eventLock = new object();
    /// <summary>
    /// Set by PostInternal and reset only when the worker finds the queue empty, so a post made
    /// while tasks run makes the next wait in ThreadWorker return at once.
    /// </summary>
    private readonly ManualResetEventSlim signal = new ManualResetEventSlim();
    private readonly CompositeDisposable subscriptions = new CompositeDisposable();
    protected readonly ILogger logger;
    private int idleFolderId;
    private bool disposedValue;

    /// <summary>
    /// Milliseconds the worker sleeps between cycles; after authentication it is never below the
    /// connection's LoginDelay.
    /// </summary>
    private int AutoSyncTimeout { get; set; }

    private OperationStatus operationStatus;

    private NetworkStatus networkStatus;

    /// <summary>
    /// inboundConnection must be a Pop3Connection; the as cast leaves pop3Connection null for any
    /// other type and later calls on it would throw.
    /// </summary>
    internal Pop3Spooler(IInboundConnectionConnector inboundConnectionConnector, IDispatcher uiDispatcher, IAccountSettingsService accountSettingsService, ILogger logger, IInboundConnection inboundConnection, IObservable<SpoolerFolderSynchronizationCompleted> folderSynchronizationCompletedObservable, IMailAccountDbContext mailAccountDbContext, ICommandBus commandBus)
    {
        this.logger = logger;
        pop3Connection = inboundConnection as Pop3Connection;
        this.accountSettingsService = accountSettingsService;
        this.uiDispatcher = uiDispatcher;
        this.inboundConnectionConnector = inboundConnectionConnector;
        this.folderSynchronizationCompletedObservable = folderSynchronizationCompletedObservable;
        this.mailAccountDbContext = mailAccountDbContext;
        this.commandBus = commandBus;

        // Used both as the worker thread name and as the log prefix, e.g. "Pop3Spooler
        // (<address>)".
        name = GetType().Name + " (" + this.accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.MailAddress) + ")";
        AutoSyncTimeout = this.accountSettingsService.GetValue<int>(MailAccountSettingsDefinitions.Pop3ConnectionLoginDelay);
    }
    private void InboundConnection_ConnectionStatusChanged(object sender, ConnectionStatusEventArgs e)
    {
        OnConnectionStatusChanged(e.NewStatus);
    }
    /// <summary>
    /// On each successful authentication the stored delay is reread, raised to the connection's
    /// LoginDelay if smaller, and persisted; e.g. a stored 60000 with LoginDelay 300000 stores and
    /// uses 300000.
    /// </summary>
    private void OnConnectionStatusChanged(RemoteConnectionStatus newStatus)
    {
        if (newStatus == RemoteConnectionStatus.Authenticated)
        {
            AutoSyncTimeout = accountSettingsService.GetValue<int>(MailAccountSettingsDefinitions.Pop3ConnectionLoginDelay);
            if (AutoSyncTimeout < pop3Connection.LoginDelay)
            {
                AutoSyncTimeout = pop3Connection.LoginDelay;
            }
            accountSettingsService.SetValue(MailAccountSettingsDefinitions.Pop3ConnectionLoginDelay, AutoSyncTimeout);
        }
    }

    public event EventHandler<SpoolerFolderSynchronizationCompleted> FolderSynchronizationCompleted;
    public event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;
    public event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError;
    public event EventHandler<CalendarItemReceivedEventArgs> CalendarItemReceived;
    public event EventHandler<EventArgs> NetworkStatusChanged;
    public event EventHandler<EventArgs> OperationStatusChanged;
    public event EventHandler<SpoolerErrorEventArgs> Error;

    private void OnFolderSynchronizationCompleted(SpoolerFolderSynchronizationCompleted eventArgs)
    {
        FolderSynchronizationCompleted?.Invoke(this, eventArgs);
    }

    /// <summary>
    /// The status goes Offline before handlers run, so they already see the spooler as
    /// disconnected; handlers get a fresh copy of the arguments.
    /// </summary>
    private void OnAuthenticationError(AuthenticationErrorEventArgs eventArgs)
    {
        NetworkStatus = NetworkStatus.Offline;
        AuthenticationError?.Invoke(this, new AuthenticationErrorEventArgs(eventArgs.Message, eventArgs.ConnectionType));
    }

    private void OnCertificateValidationError(CertificateValidationErrorEventArgs eventArgs)
    {
        NetworkStatus = NetworkStatus.Offline;
        CertificateValidationError?.Invoke(this, new CertificateValidationErrorEventArgs(eventArgs.CertificateInfo));
    }
    public void RaiseCalendarReceived(CalendarItemReceivedEventArgs eventArgs)
    {
        CalendarItemReceived?.Invoke(this, eventArgs);
    }
    /// <summary>
    /// Interlocked.Add with zero is used as an atomic read, matching the atomic write in the
    /// setter.
    /// </summary>
    public int SelectedFolderId
    {
        get => Interlocked.Add(ref idleFolderId, 0);
        set => Interlocked.Exchange(ref this.idleFolderId, value);
    }
    /// <summary>
    /// The first SynchronizeInbox queues an inbox sync before the loop, so the first cycle has work
    /// to drain. An IOException sets the status Offline and is rethrown, leaving the loop; any
    /// other exception is logged and the loop continues. The finally block disconnects on every
    /// exit path.
    /// </summary>
    private void ThreadWorker(object data)
    {
        logger.LogInfo("Spooler thread started");

        try
        {
            SynchronizeInbox();

            while (!deactivationTokenSource.IsCancellationRequested)
            {
                try
                {
                    // Periodic inbox syncs are only queued when nothing is pending, so they do not
                    // pile up behind waiting commands.
                    if (IsTaskQueueEmpty())
                    {
                        SynchronizeInbox();
                    }
                    // Returns once connected, or when cancelled; authentication and certificate
                    // failures also cancel the source, so the loop condition ends the thread.
                    EnterReconnectionLoop();
                    if (pop3Connection.Status == RemoteConnectionStatus.Authenticated && !deactivationTokenSource.IsCancellationRequested)
                    {
                        NetworkStatus = NetworkStatus.Online;
                        ExecuteQueueTasks();
                    }
                    // The connection is held only while draining the queue and is dropped before
                    // the idle wait.
                    pop3Connection.Disconnect();

                    // Wakes on deactivation, on a newly posted command, or after AutoSyncTimeout,
                    // which starts the next sync cycle.
                    WaitHandle.WaitAny(
                        new WaitHandle[] { DeactivationToken.WaitHandle, signal.WaitHandle },
                        AutoSyncTimeout);
                }
                catch (IOException)
                {
                    NetworkStatus = NetworkStatus.Offline;

                    throw;
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            }
        }
        finally
        {
            logger.LogInfo("Disconnecting Inbound Connection");
            pop3Connection.Disconnect();
        }

        logger.LogInfo("Exit spooler thread");
    }

    /// <summary>
    /// Called inside syncRoot right after Dequeue returned null. PostInternal adds under the same
    /// lock and sets signal afterwards, so a reset cannot hide a post that has already been queued.
    /// </summary>
    private void OnTaskQueueEmpty()
    {
        signal.Reset();
    }

    /// <summary>
    /// Tasks are dequeued under syncRoot but executed outside it, so callers can keep posting while
    /// a command runs. Cancellation completes the task as cancelled and any other failure is stored
    /// on the task for its awaiting caller. OperationStatus is set to Working and back to Idle
    /// around each task.
    /// </summary>
    protected void ExecuteQueueTasks()
    {
        while (!deactivationTokenSource.IsCancellationRequested)
        {
            lock (syncRoot)
            {
                // Stored under syncRoot so DeactivateInternalAsync can cancel the running task.
                currentExecutionTask = priorityQueue.Dequeue();
                if (currentExecutionTask == null)
                {
                    OnTaskQueueEmpty();
                    break;
                }
            }

            try
            {
                OperationStatus = OperationStatus.Working;
                currentExecutionTask.Execute(commandBus, new Pop3CommandExecutionContext(pop3Connection), this.DeactivationToken, this.DeactivationToken);
            }
            catch (OperationCanceledException)
            {
                currentExecutionTask.TrySetCanceled(this.DeactivationToken);
            }
            catch (Exception ex)
            {
                currentExecutionTask.TrySetException(ex);
            }
            finally
            {
                OperationStatus = OperationStatus.Idle;
            }

            lock (syncRoot)
            {
                currentExecutionTask = null;
            }
        }
    }
    /// <summary>
    /// Retries ConnectAndAuthenticate every ReconnectTimeoutMiliseconds until it succeeds or
    /// deactivation is requested. Authentication and certificate failures raise their event, set
    /// the status Offline and cancel the whole spooler, then are rethrown to the outer handlers.
    /// Other errors are logged and retried.
    /// </summary>
    protected void EnterReconnectionLoop()
    {
        var connectionEstablished = false;
        logger.LogDebug("Spooler thread Enter Reconnection Loop");

        try
        {
            while (!connectionEstablished && !this.DeactivationToken.IsCancellationRequested)
            {
                try
                {
                    inboundConnectionConnector.ConnectAndAuthenticate(DeactivationToken);
                    connectionEstablished = true;
                }
                catch (OperationCanceledException ex)
                {
                    logger.LogInfo($"ConnectAndAuthenticateCommand cancelled. {ex.Message}");
                    throw;
                }
                catch (AuthenticationException ex)
                {
                    OnAuthenticationError(new AuthenticationErrorEventArgs(ex.Message, ConnectionType.Inbound));
                    deactivationTokenSource?.Cancel();

                    throw;
                }
                catch (CertificateValidationException ex)
                {
                    OnCertificateValidationError(new CertificateValidationErrorEventArgs(ex.CertificateInfo));
                    deactivationTokenSource?.Cancel();

                    throw;
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }

                if (!connectionEstablished)
                {
                    // Waiting on the token's handle instead of sleeping lets deactivation end the
                    // pause immediately.
                    this.DeactivationToken.WaitHandle.WaitOne(ReconnectTimeoutMiliseconds);
                }
            }
        }
        catch (OperationCanceledException)
        {
            //ignore
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }

        logger.LogDebug("Spooler thread Exit Reconnection Loop");
    }

    /// <summary>
    /// When the spooler is inactive or the command type is ignored, an already-cancelled task is
    /// returned instead of throwing; otherwise the returned task completes when the worker has run
    /// the command.
    /// </summary>
    public virtual Task<TResult> ExecuteCommandAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default) where TCommand : class, ICommand<TResult>
    {
        Task<TResult> task;

        if (activated.Value && !IsIgnoredCommand<TCommand>(command))
        {
            // The task carries both the caller's token and the deactivation token, so either can
            // cancel it.
            var commandTask = new CommandTask<TCommand, TResult>(command, priority, cancellationToken, DeactivationToken);
            PostInternal(commandTask);

            task = commandTask.Task;
        }
        else
        {
            task = Task.FromCanceled<TResult>(new CancellationToken(true));
            logger.LogWarn("A task was posted on Pop3Spooler while it was deactivated");
        }

        return task;
    }

    public virtual Task ExecuteCommandAsync<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken) where TCommand : class, ICommand
    {
        Task task;

        if (activated.Value && !this.IsIgnoredCommand<TCommand>(command))
        {
            var commandTask = new CommandTask<TCommand>(command, priority, cancellationToken, this.DeactivationToken);
            PostInternal(commandTask);

            task = commandTask.Task;
        }
        else
        {
            task = Task.FromCanceled(new CancellationToken(true));
            logger.LogWarn("A task was posted on Pop3Spooler while it was deactivated");
        }

        return task;
    }

    protected virtual void Enqueue(ICommandTask commandTask)
    {
        priorityQueue.Add(commandTask);
    }

    protected virtual void Prepend(ICommandTask commandTask)
    {
        priorityQueue.InsertFirst(commandTask);
    }

    protected virtual void InsertAfter(ICommandTask commandTaskToInsertAfter, ICommandTask commandTaskToInsert)
    {
        priorityQueue.InsertAfter(commandTaskToInsertAfter, commandTaskToInsert);
    }

    /// <summary>
    /// HighUI tasks go to the front of the queue and all others to the back. signal.Set runs after
    /// the lock is released and wakes the worker's WaitAny in ThreadWorker.
    /// </summary>
    protected virtual void PostInternal(ICommandTask taskToExecute)
    {
        lock (syncRoot)
        {
            if (taskToExecute.Priority == ExecutionPriority.HighUI)
            {
                Prepend(taskToExecute);
            }
            else
            {
                Enqueue(taskToExecute);
            }

            Monitor.Pulse(syncRoot);
        }
        signal.Set();
    }

    /// <summary>
    /// The folder id is cast from ulong to int. The last-sync time is written only after the
    /// awaited command completes; a cancelled or failed command throws at the await and leaves the
    /// setting unchanged.
    /// </summary>
    private async Task SynchronizeFolder(ulong folderId)
    {
        var command = new SyncFolderServerToClientCommand((int)folderId, true);
        await ExecuteCommandAsync(command, ExecutionPriority.Foreground, DeactivationToken);
        accountSettingsService.SetValue(MailAccountSettingsDefinitions.LastSyncDateTimeUTC, DateTime.UtcNow);
    }

    private void SynchronizeInbox()
    {
        // Folders are loaded with AsEnumerable and filtered in memory by IsInbox; without an inbox
        // no sync is queued.
        var inboxFolder = mailAccountDbContext.Folders.AsEnumerable().FirstOrDefault(f => f.IsInbox());
        if (inboxFolder != null)
        {
            // Not awaited: the command is only queued here and runs later on this same worker
            // thread, so awaiting it would block the loop.
            SynchronizeFolder(inboxFolder.Id).Forget(logger);
        }
    }

    /// <summary>
    /// True only when called on the spooler's own worker thread.
    /// </summary>
    private bool CheckAccess()
    {
        return workerThread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId;
    }

    private void VerifyAccess()
    {
        if (!CheckAccess())
        {
            throw new InvalidOperationException();
        }
    }

    public Task ActivateAsync(CancellationToken cancellationToken)
    {
        return ActivateInternalAsync(true);
    }

    public Task DeactivateAsync(CancellationToken cancellationToken)
    {
        return DeactivateInternalAsync(true);
    }

    protected CancellationToken DeactivationToken => deactivationTokenSource.Token;
    public int InboxFolderId { get; set; }

    /// <summary>
    /// Must run on the UI dispatcher thread. The flag is cleared first to reject new posts; the
    /// running task and the source are cancelled under syncRoot; the worker is joined before the
    /// queue is emptied, so no task runs while the rest are cancelled. With runAsync the join runs
    /// on the thread pool so the UI thread is not blocked.
    /// </summary>
    private async Task DeactivateInternalAsync(bool runAsync)
    {
        uiDispatcher.VerifyAccess();

        if (activated.Value)
        {
            activated.SetValue(false);
            logger.LogInfo($"{name}: Deactivate...");

            lock (syncRoot)
            {
                currentExecutionTask?.Cancel();
                deactivationTokenSource?.Cancel();

                Monitor.Pulse(syncRoot);
            }
            if (runAsync)
            {
                await Task.Run(() => workerThread.Join());
            }
            else
            {
                workerThread.Join();
            }

            pop3Connection.ConnectionStatusChanged -= InboundConnection_ConnectionStatusChanged;
            subscriptions.Clear();

            NetworkStatus = NetworkStatus.Offline;
            CancelTasksInQueue();
            this.deactivationTokenSource?.Dispose();
            logger.LogInfo($"{name}: Deactivate completed");
        }
    }

    /// <summary>
    /// The change is detected under statusLock but the event is raised after the lock is released,
    /// and only when the value actually changed.
    /// </summary>
    public OperationStatus OperationStatus
    {
        get
        {
            lock (statusLock)
            {
                return operationStatus;
            }
        }
        private set
        {
            bool raiseEvent = false;
            lock (statusLock)
            {
                if (operationStatus != value)
                {
                    raiseEvent = true;
                    operationStatus = value;
                }
            }
            if (raiseEvent)
            {
                OperationStatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Same pattern as OperationStatus: compare and store under statusLock, raise
    /// NetworkStatusChanged outside it only on a real change.
    /// </summary>
    public NetworkStatus NetworkStatus
    {
        get
        {
            lock (statusLock)
            {
                return networkStatus;
            }
        }
        private set
        {
            bool raiseEvent = false;
            lock (statusLock)
            {
                if (networkStatus != value)
                {
                    raiseEvent = true;
                    networkStatus = value;
                }
            }
            if (raiseEvent)
            {
                NetworkStatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Drains the queue under syncRoot, then cancels outside the lock; each task is both cancelled
    /// and completed as cancelled so awaiting callers are released.
    /// </summary>
    private void CancelTasksInQueue()
    {
        var tasksToBeCanceled = new List<ICommandTask>();
        lock (syncRoot)
        {
            ICommandTask task;
            while ((task = priorityQueue.Dequeue()) != null)
            {
                tasksToBeCanceled.Add(task);
            }
        }

        foreach (var task in tasksToBeCanceled)
        {
            task.Cancel();
            task.TrySetCanceled(this.DeactivationToken);
        }
    }

    /// <summary>
    /// Must run on the UI dispatcher thread; a second call while active does nothing. The new
    /// source and the activated flag are set before the thread starts so the worker and posting
    /// callers see a live token.
    /// </summary>
    private Task ActivateInternalAsync(bool runAsync)
    {
        uiDispatcher.VerifyAccess();

        if (!activated.Value)
        {
            deactivationTokenSource = new CancellationTokenSource();
            activated.SetValue(true);

            logger.LogInfo($"{name}: Activating...");

            pop3Connection.ConnectionStatusChanged += InboundConnection_ConnectionStatusChanged;
            subscriptions.Add(folderSynchronizationCompletedObservable.Subscribe(OnFolderSynchronizationCompleted));

            workerThread = new Thread(ThreadWorker)
            {
                IsBackground = true,
                Name = name
            };

            workerThread.Start();
            workerThread.Priority = ThreadPriority.Lowest;

            logger.LogInfo($"{name}: Activation Completed");
        }

        return Task.CompletedTask;
    }
    /// <summary>
    /// Only the signal is released here; with disposing false nothing is released and the object is
    /// just marked disposed.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                signal?.Dispose();
            }

            disposedValue = true;
        }
    }

    ~Pop3Spooler()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: false);
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Read under syncRoot because PostInternal and the worker change the queue from different
    /// threads.
    /// </summary>
    protected bool IsTaskQueueEmpty()
    {
        lock (syncRoot)
        {
            return priorityQueue.Count == 0;
        }
    }

    /// <summary>
    /// Compares the exact runtime type, so only SearchMailAddressesCommand itself is refused, not
    /// types derived from it.
    /// </summary>
    private bool IsIgnoredCommand<TCommand>(TCommand command)
    {
        var isIgnored = false;
        if (command.GetType() == typeof(SearchMailAddressesCommand))
        {
            isIgnored = true;
        }
        return isIgnored;
    }
}

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MailKit.Security;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Core.Exceptions;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.Sync.Execution;
using ILogger = OfficeSuite.Framework.ILogger;
using NetworkStatus = OfficeSuite.Organizer.Common.NetworkStatus;

namespace OfficeSuite.Mail.Core.Smtp;

/// <summary>
/// Runs an account's outbound commands on a background thread of its own: posted commands wait in the queue until the
/// thread has signed in at the outgoing server, run one by one over the connection, which closes once the queue is
/// empty. A refused sign-in is reported, takes the spooler offline and fails the commands that waited for it; a later
/// post tries again.
/// </summary>
internal class SmtpSpooler : ISmtpSpooler
{
    private readonly ILogger logger;
    private readonly IOutboundConnection outboundConnection;
    private readonly IOutboundConnectionConnector outboundConnectionConnector;
    private readonly ICommandBus commandBus;
    private readonly IObservable<MessageSentEventArgs> messageSentObservable;
    private readonly SpoolerTaskQueue priorityQueue = new SpoolerTaskQueue();
    private readonly object syncRoot = new object();
    private readonly object statusLock = new object();
    private readonly AutoResetEvent signal = new AutoResetEvent(false);
    private readonly string name;
    private CancellationTokenSource deactivationTokenSource;
    private IDisposable messageSentSubscription;
    private Thread workerThread;
    private bool activated;
    private OperationStatus operationStatus;
    private NetworkStatus networkStatus;

    public SmtpSpooler(ILogger logger, IAccountSettingsService accountSettingsService, IOutboundConnection outboundConnection,
        IOutboundConnectionConnector outboundConnectionConnector, ICommandBus commandBus, IObservable<MessageSentEventArgs> messageSentObservable)
    {
        this.logger = logger;
        this.outboundConnection = outboundConnection;
        this.outboundConnectionConnector = outboundConnectionConnector;
        this.commandBus = commandBus;
        this.messageSentObservable = messageSentObservable;
        name = GetType().Name + " (" + accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.MailAddress) + ")";
    }

    public event EventHandler<MessageSentEventArgs> MessageSent;
    public event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;
    public event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError;
    public event EventHandler<EventArgs> NetworkStatusChanged;
    public event EventHandler<EventArgs> OperationStatusChanged;
    public event EventHandler<SpoolerErrorEventArgs> Error;
    public event EventHandler<SpoolerFolderSynchronizationCompleted> FolderSynchronizationCompleted;

    public OperationStatus OperationStatus
    {
        get { lock (statusLock) return operationStatus; }
        private set => SetStatus(ref operationStatus, value, OperationStatusChanged);
    }

    public NetworkStatus NetworkStatus
    {
        get { lock (statusLock) return networkStatus; }
        private set => SetStatus(ref networkStatus, value, NetworkStatusChanged);
    }

    /// <summary>
    /// The event is raised outside the lock and only on a real change.
    /// </summary>
    private void SetStatus<T>(ref T field, T value, EventHandler<EventArgs> changed)
    {
        lock (statusLock)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
        }

        changed?.Invoke(this, EventArgs.Empty);
    }

    public Task<TResult> ExecuteCommandAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken = default) where TCommand : class, ICommand<TResult>
    {
        lock (syncRoot)
        {
            if (!activated)
            {
                logger.LogWarn($"A task was posted on {name} while it was deactivated");
                return Task.FromCanceled<TResult>(new CancellationToken(true));
            }

            var commandTask = new CommandTask<TCommand, TResult>(command, priority, uiCancellationToken, deactivationTokenSource.Token);
            Post(commandTask);
            return commandTask.Task;
        }
    }

    public Task ExecuteCommandAsync<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken = default) where TCommand : class, ICommand
    {
        lock (syncRoot)
        {
            if (!activated)
            {
                logger.LogWarn($"A task was posted on {name} while it was deactivated");
                return Task.FromCanceled(new CancellationToken(true));
            }

            var commandTask = new CommandTask<TCommand>(command, priority, uiCancellationToken, deactivationTokenSource.Token);
            Post(commandTask);
            return commandTask.Task;
        }
    }

    /// <summary>
    /// Called under the lock: a task at UI priority goes ahead of those already waiting.
    /// </summary>
    private void Post(ICommandTask commandTask)
    {
        if (commandTask.Priority == ExecutionPriority.HighUI)
        {
            priorityQueue.InsertFirst(commandTask);
        }
        else
        {
            priorityQueue.Add(commandTask);
        }

        signal.Set();
    }

    public Task ActivateAsync(CancellationToken cancellationToken)
    {
        lock (syncRoot)
        {
            if (activated)
            {
                return Task.CompletedTask;
            }

            logger.LogInfo($"{name}: Activating...");
            deactivationTokenSource = new CancellationTokenSource();
            activated = true;
            messageSentSubscription = messageSentObservable.Subscribe(e => MessageSent?.Invoke(this, e));
            workerThread = new Thread(() => ThreadWorker(deactivationTokenSource.Token)) { IsBackground = true, Name = name };
            workerThread.Start();
        }

        return Task.CompletedTask;
    }

    public async Task DeactivateAsync(CancellationToken cancellationToken)
    {
        Thread thread;
        lock (syncRoot)
        {
            if (!activated)
            {
                return;
            }

            logger.LogInfo($"{name}: Deactivate...");
            activated = false;
            deactivationTokenSource.Cancel();
            thread = workerThread;
        }

        // The worker has left before the waiting tasks are cancelled, so it cannot take one of them at the same time.
        await Task.Run(() => thread.Join());
        messageSentSubscription.Dispose();
        foreach (var commandTask in TakeQueuedTasks())
        {
            commandTask.Cancel();
            commandTask.TrySetCanceled(deactivationTokenSource.Token);
        }

        deactivationTokenSource.Dispose();
        NetworkStatus = NetworkStatus.Offline;
        logger.LogInfo($"{name}: Deactivate completed");
    }

    private void ThreadWorker(CancellationToken deactivationToken)
    {
        logger.LogInfo("Spooler thread started");
        try
        {
            while (!deactivationToken.IsCancellationRequested)
            {
                if (HasQueuedTasks())
                {
                    var failure = ConnectAndAuthenticate(deactivationToken);
                    if (failure == null)
                    {
                        NetworkStatus = NetworkStatus.Online;
                        ExecuteQueueTasks(deactivationToken);
                    }
                    else if (!deactivationToken.IsCancellationRequested)
                    {
                        foreach (var commandTask in TakeQueuedTasks())
                        {
                            commandTask.TrySetException(failure);
                        }
                    }

                    outboundConnection.Disconnect();
                }

                WaitHandle.WaitAny(new[] { deactivationToken.WaitHandle, signal });
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
        finally
        {
            outboundConnection.Disconnect();
        }

        logger.LogInfo("Exit spooler thread");
    }

    /// <summary>
    /// Null once signed in; else what stopped the sign-in, after it has been reported.
    /// </summary>
    private Exception ConnectAndAuthenticate(CancellationToken deactivationToken)
    {
        try
        {
            outboundConnectionConnector.ConnectAndAuthenticate(deactivationToken);
            return null;
        }
        catch (OperationCanceledException ex)
        {
            return ex;
        }
        catch (AuthenticationException ex)
        {
            NetworkStatus = NetworkStatus.Offline;
            AuthenticationError?.Invoke(this, new AuthenticationErrorEventArgs(ex.Message, ConnectionType.Outbound));
            return ex;
        }
        catch (CertificateValidationException ex)
        {
            NetworkStatus = NetworkStatus.Offline;
            CertificateValidationError?.Invoke(this, new CertificateValidationErrorEventArgs(ex.CertificateInfo));
            return ex;
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
            NetworkStatus = NetworkStatus.Offline;
            return ex;
        }
    }

    private void ExecuteQueueTasks(CancellationToken deactivationToken)
    {
        while (!deactivationToken.IsCancellationRequested)
        {
            ICommandTask commandTask;
            lock (syncRoot)
            {
                commandTask = priorityQueue.Dequeue();
            }

            if (commandTask == null)
            {
                break;
            }

            try
            {
                OperationStatus = OperationStatus.Working;
                commandTask.Execute(commandBus, new CommandExecutionContext { ShutdownToken = deactivationToken }, deactivationToken, deactivationToken);
            }
            catch (OperationCanceledException)
            {
                commandTask.TrySetCanceled(deactivationToken);
            }
            catch (Exception ex)
            {
                // The failure goes to the command's own task, so one failing command does not stop the rest.
                commandTask.TrySetException(ex);
            }
            finally
            {
                OperationStatus = OperationStatus.Idle;
            }
        }
    }

    private bool HasQueuedTasks()
    {
        lock (syncRoot)
        {
            return priorityQueue.Count > 0;
        }
    }

    private List<ICommandTask> TakeQueuedTasks()
    {
        var commandTasks = new List<ICommandTask>();
        lock (syncRoot)
        {
            for (ICommandTask commandTask; (commandTask = priorityQueue.Dequeue()) != null;)
            {
                commandTasks.Add(commandTask);
            }
        }

        return commandTasks;
    }
}

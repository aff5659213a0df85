/*
 * Runs one IMAP connection on its own dispatcher thread and executes command tasks against it for
 * a spooler dispatcher. StartAsync builds the worker thread and a task factory bound to it, hooks
 * client events and starts a reconnection loop that retries connect and authenticate until it
 * succeeds, then arms a keep-alive timer that sends NOOP. Execute runs one command task on the
 * worker thread with tokens linked to the worker's shutdown token, and RequestCancel and StopAsync
 * cancel it. Client events and timer callbacks are marshalled back to the spooler dispatcher,
 * which owns the mutable state, while status properties are lock-guarded and raise change events.
 * DestroyAsync cancels shutdown, stops the thread and disconnects.
 */
using System.Reactive.Disposables;
using CompositeDisposable = System.Reactive.Disposables.CompositeDisposable;
using MailKit;
using MailKit.Net.Imap;
using QuareFen;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Exceptions;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Extensions;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Core.Sync.Priority;
using OfficeSuite.Organizer.Core.Threading;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core.Imap;

internal class ImapSpoolWorker : IImapSpoolWorker, IThreadIdentity
{
	private readonly string workerId;

	private readonly ILogger logger;
	private readonly IImapSpoolerDispatcher spoolerDispatcher;
	private readonly Func<string, IDispatcherThread> dispatcherThreadFactory;
	private readonly Func<IThreadIdentity, IImapClient> imapClientFactory;
	private readonly ICommandBus commandBus;
	private readonly IImapClient imapClient;

	/// <summary>
	/// The command task now running, or null between runs; RequestCancel, StopAsync and the
	/// priority properties read it.
	/// </summary>
	private IBaseCommandTask<ICommand> executingTask;

	private int workerThreadId;
	private Timer keepAliveTimer;
	/// <summary>
	/// Cancelled by DestroyAsync or by a certificate or authentication failure in the reconnection
	/// loop; its token is linked into every command's tokens, so cancelling it stops running
	/// commands and prevents further reconnection.
	/// </summary>
	private readonly CancellationTokenSource shutdownCancellationTokenSource = new CancellationTokenSource();
	private readonly int keepAliveTimerInterval;
	/// <summary>
	/// Keeps a second reconnection loop from starting, for example when a disconnect arrives while
	/// a loop is still retrying.
	/// </summary>
	private bool isInReconnectionLoop;
	private string name;

	private IDispatcherThread thread;
	private TaskFactory taskFactory;
	private WorkerStopReason lastStopReason;
	private HashSet<ImapCommandTypes> supportedCommands;
	private OperationStatus operationStatus;
	private NetworkStatus networkStatus;
	private readonly object statusLock = new object();
	private bool disposedValue;
	private readonly CompositeDisposable subscriptions = new CompositeDisposable();

	public ImapSpoolWorker(
		string workerId,
		int keepAliveTimerInterval,
		ILogger logger,
		IImapSpoolerDispatcher spoolerDispatcher,
		Func<string, IDispatcherThread> dispatcherThreadFactory,
		Func<IThreadIdentity, IImapClient> imapClientFactory,
		ICommandBus commandBus)
	{
		// The worker must be built on the spooler dispatcher thread, like every public method
		// below that repeats this check.
		spoolerDispatcher.VerifyAccess();
		this.workerId = workerId;
		this.keepAliveTimerInterval = keepAliveTimerInterval;
		this.logger = logger;
		this.spoolerDispatcher = spoolerDispatcher;
		this.dispatcherThreadFactory = dispatcherThreadFactory;
		this.imapClientFactory = imapClientFactory;
		this.commandBus = commandBus;

		ShutdownToken = shutdownCancellationTokenSource.Token;
		// One client is created per worker and reused across every reconnection; it receives this
		// worker as its thread identity.
		imapClient = imapClientFactory(this);
	}

	public event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;

	public event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError;

	public event EventHandler<EventArgs> NetworkStatusChanged;

	public event EventHandler<EventArgs> OperationStatusChanged;

	public async Task StartAsync()
	{
		spoolerDispatcher.VerifyAccess();

		string workerName = $"ImapSpoolWorker {workerId}";
		logger.LogInfo($"{workerName} starting");
		// RunOnWorkerThread needs taskFactory, so nothing that calls it may run before this
		// sequence finishes.
		thread = dispatcherThreadFactory($"ImapSpoolWorker {workerId}");
		await thread.StartAsync();
		workerThreadId = thread.ManagedThreadId;
		TaskScheduler taskScheduler =
			await thread.CreateTaskSchedulerAsync(TaskPriority.Medium);
		taskFactory = new TaskFactory(taskScheduler);

		logger.LogInfo($"{workerName} started");

		await RunOnWorkerThread(() =>
		{
			// Runs on the worker thread, so only that thread's priority is lowered.
			Thread.CurrentThread.Priority = ThreadPriority.Lowest;

			imapClient.Authenticated += ImapClient_Authenticated;
			imapClient.Disconnected += ImapClient_Disconnected;
			imapClient.Connected += ImapClient_Connected;
		});

		// Created without a due time or period, so it stays dormant until StartKeepAliveTimer runs
		// after authentication.
		keepAliveTimer = new Timer(OnKeepAliveInterval);

		// Not awaited, so StartAsync returns before the connection is established.
		StartReconnectionLoopAsync().Forget(logger);
	}

	private void ImapClient_Connected(object sender, ConnectedEventArgs connectedEventArgs)
	{
	}

	private void UpdateWorkerName()
	{
		// With commands A and B and id 1, this gives "ImapSpoolWorker 1, Roles (A | B)"; until
		// SupportedCommands is set, name is null and log lines show it empty.
		name = $"ImapSpoolWorker {workerId}, Roles ({string.Join(" | ", SupportedCommands)})";
	}

	private void ImapClient_Disconnected(object sender, DisconnectedEventArgs disconnectedEventArgs)
	{
		// The client raises this on its own thread; the work hops to the spooler dispatcher
		// because status, timer and loop flag are handled there.
		spoolerDispatcher.InvokeAsync(
			() =>
			{
				NetworkStatus = NetworkStatus.Offline;
				if (!ShutdownToken.IsCancellationRequested)
				{
					StopKeepAliveTimer();
					StartReconnectionLoopAsync().Forget(logger);
				}
			},
			TaskPriority.Medium, ShutdownToken).Forget(logger);
	}

	private void ImapClient_Authenticated(object sender, AuthenticatedEventArgs authenticatedEventArgs)
	{
		spoolerDispatcher.InvokeAsync(
			() =>
			{
				NetworkStatus = NetworkStatus.Online;
			},
			TaskPriority.Medium, ShutdownToken).Forget(logger);
	}

	private CancellationToken ShutdownToken { get; set; }

	public void StartKeepAliveTimer()
	{
		spoolerDispatcher.VerifyAccess();
		// The interval is in milliseconds for both first tick and period, e.g. 60000 sends the
		// first NOOP after 60 s and then every 60 s.
		keepAliveTimer.Change(keepAliveTimerInterval, keepAliveTimerInterval);
	}

	public void StopKeepAliveTimer()
	{
		spoolerDispatcher.VerifyAccess();

		try
		{
			// A value of -1 disables the timer; a timer already disposed by DestroyAsync is
			// tolerated.
			keepAliveTimer.Change(-1, -1);
		}
		catch (ObjectDisposedException)
		{
		}
	}

	private void OnKeepAliveInterval(object state)
	{
		// The timer fires on the thread pool; the callback hops to the spooler dispatcher and then
		// to the worker thread, so NOOP never runs concurrently with a command on the same client.
		// The lambda is async void, so the try block is the only place its exceptions are seen.
		spoolerDispatcher.InvokeAsync(new Action(async () =>
			{
				try
				{
					await RunOnWorkerThread(() =>
					{
						// Skips NOOP between a disconnect and re-authentication.
						if (!ShutdownToken.IsCancellationRequested && imapClient.IsAuthenticated)
						{
							imapClient.NoOp(ShutdownToken);
							logger.LogDebug($"{name} keep alive");
						}
					});
				}
				catch (Exception ex)
				{
					logger.LogError(ex);
				}
			}),
			TaskPriority.Medium, ShutdownToken).Forget(logger);
	}

	public async Task Execute(ICommandTask commandTask, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
	{
		spoolerDispatcher.VerifyAccess();

		logger.LogDebug($"{name} started working");
		// A task that is not an IBaseCommandTask<ICommand> throws InvalidCastException here,
		// before any worker state changes.
		executingTask = (IBaseCommandTask<ICommand>)commandTask;

		Command = executingTask.Command;

		// A fresh completion source per run; StopAsync hands out its task so callers can wait for
		// this run to end.
		isWorkingTcs = new TaskCompletionSource<object>();

		IsWorking = true;

		lastStopReason = WorkerStopReason.NotSpecified;

		try
		{
			// Either the caller's token or the worker's shutdown token cancels the command;
			// graceful and hard cancellation stay separate tokens.
			using var linkedShutdownTokenSource =
				CancellationTokenSource.CreateLinkedTokenSource(ShutdownToken,
					shutdownCancellationToken);
			using var linkedGracefullTokenSource =
				CancellationTokenSource.CreateLinkedTokenSource(ShutdownToken,
					gracefulCancellationToken);
			try
			{
				OperationStatus = OperationStatus.Working;
				// A new execution context wraps the shared client for each command.
				await RunOnWorkerThread(() => commandTask.Execute(commandBus,new ImapCommandExecutionContext(imapClient), linkedGracefullTokenSource.Token, linkedShutdownTokenSource.Token));
			}
			finally
			{
				OperationStatus = OperationStatus.Idle;
			}
		}
		finally
		{
			// Asserts the continuation is back on the spooler dispatcher, since these fields are
			// shared with StopAsync and RequestCancel.
			spoolerDispatcher.VerifyAccess();
			executingTask = null;
			IsWorking = false;
			Command = null;
			// Runs even when the command throws, so a StopAsync waiter is released while the
			// exception still reaches the caller.
			isWorkingTcs.SetResult(null);

			logger.LogDebug($"{name} done working");
		}
	}

	private async Task StartReconnectionLoopAsync()
	{
		spoolerDispatcher.VerifyAccess();

		if (isInReconnectionLoop || ShutdownToken.IsCancellationRequested)
		{
			// reconnect loop is already in process
			return;
		}

		isInReconnectionLoop = true;

		try
		{
			NetworkStatus = NetworkStatus.Connecting;

			bool connected = false;

			bool authenticated = false;

			logger.LogInfo($"{name}: Entered in reconnection loop");

			// Trace: connect fails, it is logged, the loop waits 3 s and retries; connect works
			// but authentication throws a general exception, same; both succeed, the loop exits
			// and arms the keep-alive.
			while (!authenticated && !ShutdownToken.IsCancellationRequested)
			{
				try
				{
					connected = await RunOnWorkerThread(Connect);
				}
				catch (CertificateValidationException certificateValidationException)
				{
					// propagate to application layer and stop the loop because the connection is insecure.
					CertificateValidationError?.Invoke(this,
						new CertificateValidationErrorEventArgs(certificateValidationException.CertificateInfo));
					// Cancelling shutdown also keeps the disconnect handler from restarting the
					// loop.
					shutdownCancellationTokenSource?.Cancel();
					throw;
				}
				catch (Exception ex)
				{
					logger.LogError(ex);
				}

				if (connected)
				{
					try
					{
						// Authenticate is async, so the worker task yields Task<Task<bool>>;
						// Unwrap waits for the inner task.
						authenticated = await RunOnWorkerThread(() => Authenticate()).Unwrap();
					}
					catch (MailKit.Security.AuthenticationException authenticationException)
					{
						logger.LogInfo($"ImapSpoolWorker AuthenticationException thrown: '{authenticationException.Message}'");

						AuthenticationError?.Invoke(this, new AuthenticationErrorEventArgs(authenticationException.Message, Organizer.Common.Enums.ConnectionType.Imap));

						//propagated to the application layer to notify the user and stop the loop
						shutdownCancellationTokenSource?.Cancel();
						throw;
					}
					catch (Exception ex)
					{
						logger.LogError(ex);
					}
				}

				if (!authenticated)
				{
					try
					{
						// Cancellation makes Delay throw; it is swallowed so the while condition
						// ends the loop.
						await Task.Delay(RecoonnectionDelay, ShutdownToken);
					}
					catch
					{
						// OperationCanceledException
					}
				}
			}

			StartKeepAliveTimer();
		}
		finally
		{
			isInReconnectionLoop = false;
			logger.LogInfo($"{name}: Exited in reconnection loop");
		}
	}

	/// <summary>
	/// Milliseconds between reconnection attempts.
	/// </summary>
	private const int RecoonnectionDelay = 3000;

	private bool Connect()
	{
		// After shutdown this throws OperationCanceledException, which the loop logs as a general
		// error.
		ShutdownToken.ThrowIfCancellationRequested();

		if (!imapClient.IsConnected)
		{
			imapClient.Connect(this.ShutdownToken);
		}

		return imapClient.IsConnected;
	}

	private async Task<bool> Authenticate()
	{
		ShutdownToken.ThrowIfCancellationRequested();

		// An already authenticated client is left as is and its current state returned.
		if (imapClient.IsConnected && !imapClient.IsAuthenticated)
		{
			await imapClient.AuthenticateAsync(ShutdownToken);
		}

		return imapClient.IsAuthenticated;
	}

	public WorkerStopReason LastStopReason => lastStopReason;

	public void RequestCancel(ExecutionPriority priority)
	{
		spoolerDispatcher.VerifyAccess();
		// Whether the given priority actually cancels is decided by the task; nothing happens
		// while idle.
		executingTask?.CancelByPriority(priority);
	}

	public Task StopAsync(WorkerStopReason stopReason)
	{
		spoolerDispatcher.VerifyAccess();
		// completes the cancellation registrations
		executingTask?.Cancel();
		lastStopReason = stopReason;
		// Before any Execute this returns a completed task; after a finished run the stored source
		// is already complete, so awaiting returns at once.
		return isWorkingTcs?.Task ?? Task.CompletedTask;
	}

	public IPriorityItem ExecutingPriorityItem => executingTask;

	public ExecutionPriority? ExecutingCommandPriority => executingTask?.Priority;

	public HashSet<ImapCommandTypes> SupportedCommands
	{
		get
		{
			return supportedCommands;
		}

		set
		{
			// Reference comparison: changing the existing set in place does not refresh name, only
			// assigning another instance does.
			if (supportedCommands != value)
			{
				supportedCommands = value;

				UpdateWorkerName();
			}
		}
	}

	public ICommand Command { get; private set; }

	public bool IsWorking { get; private set; }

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
			bool changed = false;
			lock (statusLock)
			{
				if (operationStatus != value)
				{
					changed = true;
					operationStatus = value;
				}
			}
			// The event is raised outside the lock, so handlers do not run while holding
			// statusLock.
			if (changed)
			{
				this.OperationStatusChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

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
			bool changed = false;
			lock (statusLock)
			{
				if (networkStatus != value)
				{
					changed = true;
					networkStatus = value;
				}
			}
			if (changed)
			{
				this.NetworkStatusChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	private TaskCompletionSource<object> isWorkingTcs;

	public async Task DestroyAsync()
	{
		spoolerDispatcher.VerifyAccess();
		// Repeated calls after a completed destroy do nothing.
		if (disposedValue) return;

		logger.LogDebug($"{name} DestroyAsync started");

		shutdownCancellationTokenSource.Cancel();

		try
		{
			logger.LogDebug($"{name} Waiting for context thread to exit");

			// force disconnect if for some reason the imap client is
			// stuck somewhere and can't exit gracefully.
			Task.Factory.StartNew(
				async () =>
				{
					// Started on the thread pool and not awaited, this watchdog runs 5000 ms after
					// shutdown began, independently of the thread shutdown awaited below.
					await Task.Delay(5000);

					if (imapClient.IsConnected)
					{
						logger.LogDebug($"{name} ImapClient force disconnect");
						imapClient.Disconnect(false);
					}
				}, TaskCreationOptions.DenyChildAttach).Forget(logger);
			// Waits for the worker thread to finish before the final disconnect.
			await thread.ShutdownAsync();
			imapClient.Disconnect(false);

			logger.LogDebug($"{name} Context thread to exited");
		}
		catch (Exception ex)
		{
			logger.LogError(ex);
		}

		// Handlers are removed only after the disconnect above, so that disconnect can still reach
		// ImapClient_Disconnected.
		imapClient.Authenticated -= ImapClient_Authenticated;
		imapClient.Disconnected -= ImapClient_Disconnected;
		imapClient.Connected -= ImapClient_Connected;

		keepAliveTimer.Dispose();
		shutdownCancellationTokenSource.Dispose();
		subscriptions.Clear();

		disposedValue = true;

		logger.LogDebug($"{name} DestroyAsync completed");
	}

	private async Task ForceDisconnectAfterWaitAsync()
	{
		// force disconnect if for some reason the imap client is
		// stuck somewhere and can't exit gracefully.
		await Task.Delay(5000);

		if (imapClient.IsConnected)
		{
			logger.LogDebug($"{name} ImapClient force disconnect");
			imapClient.Disconnect(false);
		}
	}

	public bool CheckAccess()
	{
		// Returns true for any thread, so VerifyAccess on this identity never throws.
		return true;
	}

	public void VerifyAccess()
	{
		if (!CheckAccess())
		{
			throw new InvalidOperationException();
		}
	}

	private Task<TResult> RunOnWorkerThread<TResult>(Func<TResult> function)
	{
		// Runs on the worker dispatcher thread; if shutdown is already cancelled the task is
		// cancelled without running and awaiting it throws.
		return taskFactory.StartNew(() => function(), this.ShutdownToken);
	}

	private Task RunOnWorkerThread(Action function)
	{
		return taskFactory.StartNew(() => function(), ShutdownToken);
	}
}

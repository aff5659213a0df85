/*
 * Runs one mail account's commands one at a time on a background worker thread, drawing them from
 * a priority queue guarded by syncRoot. Callers wrap commands in MailTask objects through
 * PostAsync or Post, and PostInternal queues them, pulses syncRoot and may cancel the running task
 * so it is requeued behind the new one. Activation creates the deactivation token source,
 * subscribes to connection status and the three observables, and starts the thread. Deactivation
 * cancels, joins the thread and then tears those down. Subclasses supply ThreadWorker, which uses
 * ExecuteQueueTasks and EnterReconnectionLoop, and state changes and errors are raised as events
 * under a shared lock.
 */
using System.Reactive.Disposables;
using MailKit.Security;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.EventArguments;
using RemoteConnectionStatus = OfficeSuite.Organizer.Core.Enums.RemoteConnectionStatus;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.EventArguments;
using OfficeSuite.Mail.Core.Exceptions;
using OfficeSuite.Mail.Core.Imap;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Core.Enums;


namespace OfficeSuite.Mail.Core.Tasks
{
	internal abstract class SpoolerBase : ISpooler
	{
		#region Properties
		private Thread workerThread;

		// Timeout between reconnection attempts in milliseconds
		private int ReconnectTimeoutMiliseconds { get; } = 2000;

		/// <summary>
		/// Pending tasks, read and changed under syncRoot by ExecuteQueueTasks, PostInternal,
		/// Post(RemoteFolder) and IsTaskQueueEmpty.
		/// </summary>
		internal readonly MailTaskQueue priorityQueue = new MailTaskQueue();
		/// <summary>
		/// Guards the queue and currentExecutionTask, and is pulsed by Monitor.Pulse after every
		/// enqueue or deactivation so that a thread waiting on it wakes.
		/// </summary>
		protected readonly object syncRoot = new object();
		/// <summary>
		/// Protects the five backing delegates below, so that add/remove and the read in
		/// ThreadSafeInvoke do not interleave.
		/// </summary>
		private readonly object eventLock = new object();
		/// <summary>
		/// Set true before the worker starts and false only after it has been joined; both Post
		/// overloads drop the command with a warning while it is false.
		/// </summary>
		private AtomicBoolean activated = new AtomicBoolean(false);

		protected readonly IInboundConnection inboundConnection;
		/// <summary>
		/// A new source is created on each activation. It is cancelled by deactivation or by an
		/// authentication or certificate failure in EnterReconnectionLoop, and disposed after the
		/// worker is joined.
		/// </summary>
		protected CancellationTokenSource deactivationTokenSource;
		private string name;
		private readonly IInboundConnectionConnector inboundConnectionConnector;
		private readonly Func<RemoteFolder, ExecuteUnsolicitedMessageQueueCommand> commandFactory;
		protected readonly IAccountSettingsService accountSettingsService;
		private readonly IObservable<MailOperationStateChangedEventArgs> stateChangedObservable;
		private readonly IDispatcher uiDispatcher;
		private readonly IObservable<UnseenMessagesCreatedEventArgs> recentMessagesCreatedObservable;
		private readonly IObservable<FolderSynchronizationCompletedEventArgs> folderSynchronizationCompletedObservable;
		private readonly CompositeDisposable subscriptions = new CompositeDisposable();
		/// <summary>
		/// The task the worker is executing, or null between tasks; PostInternal reads it under
		/// syncRoot to decide whether to preempt it.
		/// </summary>
		private MailTask currentExecutionTask;

		protected readonly ILogger logger;


		public event EventHandler<FolderSynchronizationCompletedEventArgs> FolderSynchronizationCompleted
		{
			add { lock (eventLock) folderSynchronizationCompleted += value; }
			remove { lock (eventLock) folderSynchronizationCompleted -= value; }
		}

		public event EventHandler<MailOperationStateChangedEventArgs> StateChanged
		{
			add { lock (eventLock) stateChanged += value; }
			remove { lock (eventLock) stateChanged -= value; }
		}

		public event EventHandler<AuthenticationErrorEventArgs> AuthenticationError
		{
			add { lock (eventLock) authenticationError += value; }
			remove { lock (eventLock) authenticationError -= value; }
		}

		public event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError
		{
			add { lock (eventLock) certificateValidationError += value; }
			remove { lock (eventLock) certificateValidationError -= value; }
		}

		public event EventHandler<UnseenMessagesCreatedEventArgs> UnseenMessagesCreated
		{
			add { lock (eventLock) recentMessagesCreated += value; }
			remove { lock (eventLock) recentMessagesCreated -= value; }
		}

		/// <summary>
		/// Handlers run outside eventLock, so a handler that subscribes or unsubscribes cannot
		/// block on that lock; the sender passed is this spooler.
		/// </summary>
		protected void ThreadSafeInvoke<T>(EventHandler<T> eventHandler, T eventArgs)
		{
			EventHandler<T> clone = null;

			lock (eventLock)
				clone = eventHandler;

			clone?.Invoke(this, eventArgs);
		}

		private EventHandler<FolderSynchronizationCompletedEventArgs> folderSynchronizationCompleted;

		private EventHandler<MailOperationStateChangedEventArgs> stateChanged;

		private EventHandler<AuthenticationErrorEventArgs> authenticationError;

		private EventHandler<CertificateValidationErrorEventArgs> certificateValidationError;

		private EventHandler<UnseenMessagesCreatedEventArgs> recentMessagesCreated;

		private MailOperationState state;
		private int idleFolderId;

		private bool disposedValue;

		/// <summary>
		/// Not locked and called from the worker and observable threads; repeated values are
		/// filtered, so two Disconnected reports in a row give one StateChanged event and one log
		/// line.
		/// </summary>
		protected void ChangeState(MailOperationState newState)
		{
			if (state != newState)
			{
				state = newState;
				ThreadSafeInvoke(stateChanged, new MailOperationStateChangedEventArgs() { State = newState });
				logger.Log(LogType.Debug, string.Format("{0}: State changed: {1}", name, state));
			}
		}

		protected virtual void OnStateChanged(MailOperationStateChangedEventArgs eventArgs)
		{
			ChangeState(eventArgs.State);
		}

		protected virtual void OnFolderSynchronizationCompleted(FolderSynchronizationCompletedEventArgs eventArgs)
		{
			ThreadSafeInvoke(folderSynchronizationCompleted, eventArgs);
		}

		protected virtual void OnUnreadMessagesCreated(UnseenMessagesCreatedEventArgs eventArgs)
		{
			ThreadSafeInvoke(recentMessagesCreated, eventArgs);
		}

		/// <summary>
		/// State is set first, so StateChanged handlers run before AuthenticationError handlers;
		/// the arguments are copied into a new instance.
		/// </summary>
		private void OnAuthenticationError(AuthenticationErrorEventArgs eventArgs)
		{
			ChangeState(MailOperationState.AuthenticationFailed);
			ThreadSafeInvoke(authenticationError, new AuthenticationErrorEventArgs(eventArgs.Message, eventArgs.ConnectionType));
		}

		private void OnCertificateValidationError(CertificateValidationErrorEventArgs eventArgs)
		{
			ChangeState(MailOperationState.CertificateValidationFailed);
			ThreadSafeInvoke(certificateValidationError, new CertificateValidationErrorEventArgs(eventArgs.CertificateInfo));
		}
		#endregion

		/// <summary>
		/// Only stores dependencies; nothing is subscribed or started until activation. The name
		/// joins the runtime type name with the account's mail address and is used in log lines and
		/// as the worker thread's name.
		/// </summary>
		internal SpoolerBase(
			IInboundConnectionConnector inboundConnectionConnector,
			IDispatcher uiDispatcher,
			IAccountSettingsService accountSettingsService,
			ILogger logger,
			IInboundConnection inboundConnection,
			Func<RemoteFolder, ExecuteUnsolicitedMessageQueueCommand> commandFactory,
			IObservable<MailOperationStateChangedEventArgs> stateChangedObservable,
			IObservable<UnseenMessagesCreatedEventArgs> unreadMessagesCreatedObservable,
			IObservable<FolderSynchronizationCompletedEventArgs> folderSynchronizationCompletedObservable)
		{
			this.logger = logger;
			this.inboundConnection = inboundConnection;
			this.commandFactory = commandFactory;
			this.accountSettingsService = accountSettingsService;
			this.stateChangedObservable = stateChangedObservable;
			this.uiDispatcher = uiDispatcher;

			this.inboundConnectionConnector = inboundConnectionConnector;

			this.recentMessagesCreatedObservable = unreadMessagesCreatedObservable;
			this.folderSynchronizationCompletedObservable = folderSynchronizationCompletedObservable;
			name = GetType().Name + " (" + accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.MailAddress) + ")";
		}

		private void InboundConnection_ConnectionStatusChanged(object sender, ConnectionStatusEventArgs e)
		{
			OnConnectionStatusChanged(e.NewStatus);
		}

		/// <summary>
		/// Only Connected, Authenticated and Disconnected change the state; any other status leaves
		/// it as is.
		/// </summary>
		protected virtual void OnConnectionStatusChanged(RemoteConnectionStatus newStatus)
		{
			if (newStatus == RemoteConnectionStatus.Connected)
				ChangeState(MailOperationState.Connected);
			else if (newStatus == RemoteConnectionStatus.Authenticated)
				ChangeState(MailOperationState.Authenticated);
			else if (newStatus == RemoteConnectionStatus.Disconnected)
				ChangeState(MailOperationState.Disconnected);
		}

		#region IdleFolderId
		public int IdleFolderId
		{
			// Adding zero through Interlocked gives an atomic read that returns the current value.
			get => Interlocked.Add(ref idleFolderId, 0);
			set => Interlocked.Exchange(ref idleFolderId, value);
		}
		#endregion
		/// <summary>
		/// Hook that ExecuteQueueTasks calls while still holding syncRoot, just before it returns
		/// on an empty queue.
		/// </summary>
		protected virtual void OnTaskQueueEmpty()
		{
		}


		protected abstract void ThreadWorker(object data);

		#region ExecuteQueueTasks / Wait
		/// <summary>
		/// Dequeues under the lock and executes outside it, so posters are not blocked during a
		/// long command and PostInternal can see and cancel the running task. Once deactivation is
		/// requested, the loop exits even if tasks remain queued.
		/// </summary>
		protected void ExecuteQueueTasks()
		{
			while (!deactivationTokenSource.IsCancellationRequested)
			{
				lock (syncRoot)
				{
					currentExecutionTask = priorityQueue.Dequeue();
					if (currentExecutionTask == null) // There are no more tasks -> exit the loop
					{
						OnTaskQueueEmpty();
						break;
					}
				}

				// Execute scheduled task outside the scope of locked syncRoot
				currentExecutionTask.Execute();

				// Cleared under the lock so that PostInternal stops treating this task as running.
				lock (syncRoot)
					currentExecutionTask = null;
			}
		}
		#endregion

		/// <summary>
		/// Retries ConnectAndAuthenticate every ReconnectTimeoutMiliseconds (2000 ms) until it
		/// succeeds or deactivation is requested, and other exceptions are logged and retried.
		/// Authentication and certificate failures raise their events and cancel the deactivation
		/// token. Those failures and cancellation are rethrown into the outer catch, which only
		/// logs them, so the method returns normally in every case.
		/// </summary>
		protected void EnterReconnectionLoop()
		{
			bool connected = false;
			logger.Log(LogType.Debug, "Spooler thread Enter Reconnection Loop");
			try
			{
				while (!connected && !DeactivationToken.IsCancellationRequested)
				{
					try
					{
						inboundConnectionConnector.ConnectAndAuthenticate(DeactivationToken);
						connected = true;
					}
					catch (OperationCanceledException ex)
					{
						logger.Log(LogType.Info, "ConnectAndAuthenticateCommand cancelled. " + ex.Message);
						throw;
					}
					catch (AuthenticationException ex)
					{
						OnAuthenticationError(new AuthenticationErrorEventArgs(ex.Message, ConnectionType.Inbound));
						deactivationTokenSource?.Cancel();
						throw;
					}
					catch (CertificateValidationException validationCertificateException)
					{
						OnCertificateValidationError(new CertificateValidationErrorEventArgs(validationCertificateException.CertificateInfo));
						deactivationTokenSource?.Cancel();
						throw;
					}
					catch (Exception ex)
					{
						logger.LogException(ex);
					}

					// Waiting on the token's wait handle ends early when deactivation cancels it,
					// so shutdown is not held up for the full 2 seconds.
					if (!connected)
						DeactivationToken.WaitHandle.WaitOne(ReconnectTimeoutMiliseconds);
				}
			}
			catch (Exception ex)
			{
				logger.LogException(ex);
			}
			logger.Log(LogType.Debug, "Spooler thread Exit Reconnection Loop");
		}

		#region Post
		/// <summary>
		/// The returned task finishes with the MailTask's completion source, and the caller is not
		/// blocked. While deactivated, an already completed task is returned and the command never
		/// runs.
		/// </summary>
		public virtual Task PostAsync(IMailCommand mailCommand, ExecutionPriority priority, CancellationToken cancellationToken = default)
		{
			Task returnTask = Task.CompletedTask;
			if (activated.Value)
			{
				returnTask = PostInternal(mailCommand, priority, cancellationToken).tcs.Task; // Inner Task is not awaited and is left to run asynchronously
			}
			else
			{
				logger.Log(LogType.Warning, "A task was posted on MailTaskDispatcher while it was deactivated");
			}
			return returnTask;
		}

		// Adds a MailTask at the end of the queue by default or at the beginning if mailTask priority is changed to ExecutionPriority.Immidiate
		// Because the Enqueaing is a part of a lock block the MailTask cannot be canceled before it is enqueued
		internal virtual void Enqueue(MailTask mailTask)
		{
			priorityQueue.Add(mailTask);
		}

		// Orders a task to be executed immediately (after the task that is running at the moment or BEFORE the command queue)
		internal virtual void Prepend(MailTask mailTask)
		{
			priorityQueue.InsertFirst(mailTask);
		}

		internal virtual void InsertAfter(MailTask mailTaskToInsertAfter,MailTask mailTaskToInsert)
		{
			priorityQueue.InsertAfter(mailTaskToInsertAfter, mailTaskToInsert);
		}

		/// <summary>
		/// Blocks the caller until the command's task finishes, and rethrows the first inner
		/// exception instead of the AggregateException. Cancelling cancellationToken while waiting
		/// ends the wait with OperationCanceledException.
		/// </summary>
		public virtual void Post(IMailCommand mailCommand, ExecutionPriority  priority, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (activated.Value)
			{
				var returnTask = PostInternal(mailCommand, priority, cancellationToken).tcs.Task;
				try
				{
					returnTask.Wait(cancellationToken);
				}
				catch (AggregateException e)
				{
					throw e.InnerException;
				}
			}
			else
			{
				logger.Log(LogType.Warning, "A task was posted on MailTaskDispatcher while it was deactivated");
			}
		}

		/// <summary>
		/// The linked token cancels the task when either the caller's token or deactivation fires,
		/// and the linked source is disposed when the completion task finishes. If a task is
		/// running and the new one is Immediate or compares greater in priority, the running task
		/// is cancelled. Its Cancelled handler then sets DoNotCancelTaskCompletionSource and
		/// inserts a clone right after the new task. Example: with task A running and Immediate
		/// task B posted, the queue becomes B, clone of A, then the earlier entries.
		/// </summary>
		internal virtual MailTask PostInternal(IMailCommand mailCommand, ExecutionPriority priority, CancellationToken cancellationToken)
		{
			var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, DeactivationToken);
			MailTask taskToExecute = new MailTask(mailCommand, priority, linkedTokenSource.Token, DeactivationToken);
			taskToExecute.tcs.Task.ContinueWith(t => linkedTokenSource.Dispose(), TaskScheduler.Default);

			lock (syncRoot)
			{
				if (taskToExecute.Priority == ExecutionPriority.Immediate)
					Prepend(taskToExecute);
				else
					Enqueue(taskToExecute);

				if (currentExecutionTask != null)
				{
					if (taskToExecute.Priority == ExecutionPriority.Immediate ||
					   currentExecutionTask.Priority < taskToExecute.Priority)
					{
						currentExecutionTask.Cancelled += (sender, eventargs) =>
						{
							// The check is made when the cancellation is raised, not when the
							// handler is attached, so nothing is requeued once deactivation has
							// cleared activated.
							if (activated.Value) // If the dispatcher was deactivated after putting a task right before ExecuteQueueTasks() just siply stop
							{
								var requeueTask = ((MailTask)sender).CloneForRequeue();
								eventargs.DoNotCancelTaskCompletionSource = true;
								InsertAfter(taskToExecute, requeueTask);
							}
						};

						currentExecutionTask.Cancel();
					}
				}
				// Wakes one thread waiting on syncRoot so the new task is picked up without delay.
				Monitor.Pulse(syncRoot);
			}
			return taskToExecute;
		}
		#endregion

		/// <summary>
		/// True only on the worker thread, found by comparing managed thread ids; VerifyAccess
		/// turns a mismatch into an InvalidOperationException.
		/// </summary>
		private bool CheckAccess()
		{
			return workerThread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId;
		}

		private void VerifyAccess()
		{
			if (!CheckAccess())
				throw new InvalidOperationException();
		}

		#region Activate / Deactivate
		/// <summary>
		/// Blocks on the internal method; for activation this returns at once because
		/// ActivateInternalAsync completes synchronously.
		/// </summary>
		public void Activate()
		{
			ActivateInternalAsync(false).GetAwaiter().GetResult();
		}

		public void Deactivate()
		{
			DeactivateInternalAsync(false).GetAwaiter().GetResult();
		}

		public Task ActivateAsync(CancellationToken cancellationToken = default)
		{
			return ActivateInternalAsync(true);
		}

		public Task DeactivateAsync(CancellationToken cancellationToken = default)
		{
			return DeactivateInternalAsync(true);
		}

		/// <summary>
		/// The order matters. The running task and the token are cancelled and syncRoot pulsed
		/// first, so the worker wakes and exits. It is joined on the thread pool when runAsync is
		/// set, so the caller is not blocked. Only then are subscriptions disposed, activated
		/// cleared and the source disposed. Posts made during the join are still accepted, but
		/// their linked tokens start cancelled.
		/// </summary>
		private async Task DeactivateInternalAsync(bool runAsync)
		{
			uiDispatcher.VerifyAccess();
			if (activated.Value)
			{
				logger.Log(LogType.Info, name + ": Deactivate...");
				lock (syncRoot)
				{
					currentExecutionTask?.Cancel();
					deactivationTokenSource?.Cancel();
					Monitor.Pulse(syncRoot);
				}

				if (runAsync)
					await Task.Run(() => { workerThread.Join(); });
				else
					workerThread.Join();

				inboundConnection.ConnectionStatusChanged -= InboundConnection_ConnectionStatusChanged;
				subscriptions.Clear();
				activated.SetValue(false);
				deactivationTokenSource?.Dispose();
				logger.Log(LogType.Info, name + ": Deactivate completed");
			}
		}

		/// <summary>
		/// The token source is created before activated is set and before the thread starts,
		/// because DeactivationToken and PostInternal dereference it.
		/// </summary>
		private Task ActivateInternalAsync(bool runAsync)
		{
			uiDispatcher.VerifyAccess();
			if (!activated.Value)
			{
				deactivationTokenSource = new CancellationTokenSource();
				activated.SetValue(true);

				logger.Log(LogType.Info, name + ": Activating...");
				inboundConnection.ConnectionStatusChanged += InboundConnection_ConnectionStatusChanged;

				subscriptions.Add(stateChangedObservable.Subscribe(OnStateChanged));
				subscriptions.Add(recentMessagesCreatedObservable.Subscribe(OnUnreadMessagesCreated));
				subscriptions.Add(folderSynchronizationCompletedObservable.Subscribe(OnFolderSynchronizationCompleted));

				workerThread = new Thread(this.ThreadWorker);
				workerThread.IsBackground = true;
				workerThread.Name = name;
				workerThread.Start();
				// The priority is applied after Start, so the thread may run briefly at normal
				// priority.
				workerThread.Priority = ThreadPriority.Lowest;
				logger.Log(LogType.Info, name + ": Activation Completed");
			}

			return Task.CompletedTask;
		}
		#endregion

		/// <summary>
		/// Valid only after activation has created deactivationTokenSource; before that the source
		/// is null.
		/// </summary>
		protected CancellationToken DeactivationToken
		{
			get
			{
				return deactivationTokenSource.Token;
			}
		}

		#region UnsolicitedMessageQueue
		/// <summary>
		/// Must be called on the worker thread. Any pending unsolicited-message tasks are removed
		/// first, so at most one stays queued. It is cancelled only by deactivation, since no
		/// caller token is linked.
		/// </summary>
		public void Post(RemoteFolder remoteFolder)
		{
			VerifyAccess();
			lock (syncRoot)
			{
				priorityQueue.ClearQueue(ExecutionPriority.UnsolicitedMessageTask);
				priorityQueue.Add(new MailTask(commandFactory(remoteFolder), ExecutionPriority.UnsolicitedMessageTask, default(CancellationToken), DeactivationToken));
				Monitor.Pulse(syncRoot);
			}
		}
		#endregion

		/// <summary>
		/// The count is taken under syncRoot, so it is a snapshot that other threads may change
		/// right after.
		/// </summary>
		protected bool IsTaskQueueEmpty()
		{
			lock (syncRoot)
			{
				return priorityQueue.Count == 0;
			}
		}

		#region IDisposable Support
		/// <summary>
		/// Only marks the first call; later calls do nothing here, and subclasses override to
		/// release their own resources.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				disposedValue = true;
			}
		}

		~SpoolerBase()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(false);
		}

		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
			// Keeps the finalizer from running Dispose(false) after an explicit Dispose.
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}

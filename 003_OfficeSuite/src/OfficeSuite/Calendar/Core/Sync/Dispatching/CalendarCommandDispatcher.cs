#region

	using System;
	using System.Threading;

	using OfficeSuite.Calendar.Common;
	using OfficeSuite.Calendar.Core.Enums;
	using OfficeSuite.Calendar.Core.EventArguments;
	using OfficeSuite.Framework;
	using OfficeSuite.Organizer.Common.Interfaces;
	using OfficeSuite.Organizer.Core.ServiceInterfaces;
	using OfficeSuite.Organizer.Core.Sync.Dispatching;
	using OfficeSuite.Organizer.Core.Sync.Execution;
	using OfficeSuite.Protocols.Http.Exceptions;

#endregion

namespace OfficeSuite.Calendar.Core.Sync.Dispatching
{
	using OfficeSuite.Organizer.Common.EventArguments;

	#region Class Declaration

	/// <summary>
	/// Class CalendarCommandDispatcher.
	/// Implements the <see cref="ICalendarCommandDispatcher" />
	/// </summary>
	/// <seealso cref="ICalendarCommandDispatcher" />
	internal class CalendarCommandDispatcher : CommandDispatcher, ICalendarCommandDispatcher
	{

		#region Private Properties

		/// <summary>
		/// Pause between reconnect attempts. It is waited on the deactivation token's wait handle,
		/// so deactivation ends the 2000 ms wait early.
		/// </summary>
		private int ReconnectTimeoutMiliseconds { get; } = 2000;

		#endregion



		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CalendarCommandDispatcher"/> class.
		/// </summary>
		/// <param name="uiDispatcher">The ui dispatcher.</param>
		/// <param name="logger">The logger.</param>
		/// <param name="accountSettingsService">The account settings service.</param>
		/// <param name="stateChangedObservable">The state changed observable.</param>
		/// <param name="eventSynchronizationCompletedObservable">The event synchronization completed observable.</param>
		/// <param name="connectionTester">The connection tester.</param>
		/// <param name="commandBus">The command bus.</param>
		/// <param name="cancelInvitationCreatedObservable">The cancel invitation created observable.</param>
		public CalendarCommandDispatcher(
			IDispatcher uiDispatcher,
			ILogger logger,
			IAccountSettingsService accountSettingsService,
			IObservable<CalendarOperationStateChangedEventArgs> stateChangedObservable,
			IObservable<EventSynchronizationCompletedEventArgs> eventSynchronizationCompletedObservable,
			IStatelessConnectionTester connectionTester,
			ICommandBus commandBus,
			IObservable<CancelInvitationEventArgs> cancelInvitationCreatedObservable,
			IObservable<UpdateInvitationEventArgs> updateInvitationCreatedObservable,
			IObservable<RequestInvitationEventArgs> requestInvitationCreatedObservable)
			: base(uiDispatcher, logger, commandBus)
		{
			// Assigned before the subscription below, which reads this field. Pushed states then
			// drive ChangeState.
			this.stateChangedObservable = stateChangedObservable;
			this.accountSettingsService = accountSettingsService;
			this.subscriptions.Add(this.stateChangedObservable.Subscribe(this.OnStateChanged));
			this.connectionTester = connectionTester;
			this.eventSynchronizationCompletedObservable = eventSynchronizationCompletedObservable;
			this.cancelInvitationCreatedObservable = cancelInvitationCreatedObservable;
			this.updateInvitationCreatedObservable = updateInvitationCreatedObservable;
			this.requestInvitationCreatedObservable = requestInvitationCreatedObservable;
		}

		#endregion



		#region Public Events

		/// <summary>
		/// Occurs when [state changed].
		/// </summary>
		public event EventHandler<CalendarOperationStateChangedEventArgs> StateChanged;

		/// <summary>
		/// Occurs when [event synchronization completed].
		/// </summary>
		public event EventHandler<EventSynchronizationCompletedEventArgs> EventSynchronizationCompleted;

		/// <summary>
		/// Occurs when [cancel invitation created].
		/// </summary>
		public event EventHandler<CancelInvitationEventArgs> CancelInvitationCreated;

		/// <summary>
		/// Occurs when [update invitation created].
		/// </summary>
		public event EventHandler<UpdateInvitationEventArgs> UpdateInvitationCreated;

		/// <summary>
		/// Occurs when [request invitation created].
		/// </summary>
		public event EventHandler<RequestInvitationEventArgs> RequestInvitationCreated;

		#endregion



		#region Private Methods

		/// <summary>
		/// Enters the reconnection loop.
		/// </summary>
		/// <exception cref="ConnectionAuthenticationException"></exception>
		/// <exception cref="RequestForbiddenException"></exception>
		private void EnterReconnectionLoop()
		{
			// Loops until one Connect succeeds or deactivation is requested. On cancellation it
			// returns with isConnected still false, and the caller goes on to ExecuteQueueTasks.
			var isConnected = false;

			while (!isConnected && !this.DeactivationToken.IsCancellationRequested)
			{
				try
				{
					// Connect gets the deactivation token so a pending attempt can be abandoned on
					// shutdown.
					this.connectionTester.Connect(this.DeactivationToken);

					isConnected = true;
				}
				catch (ConnectionAuthenticationException)
				{
					// Sign-in failures are rethrown rather than retried, since a retry uses the
					// same credentials. ThreadWorker reports them and stops the worker.
					throw;
				}
				catch (RequestForbiddenException)
				{
					// A forbidden response leaves the loop the same way as a sign-in failure.
					throw;
				}
				catch (ConnectionDisconnectedException)
				{
					// The server was lost: wait up to ReconnectTimeoutMiliseconds, returning at
					// once if deactivated, then try again.
					this.DeactivationToken.WaitHandle.WaitOne(this.ReconnectTimeoutMiliseconds);
				}
				catch (Exception)
				{
					// Every other failure is retried after the same wait, so this loop ends only
					// on success, a sign-in or forbidden error, or deactivation.
					this.DeactivationToken.WaitHandle.WaitOne(this.ReconnectTimeoutMiliseconds);
				}
			}
		}

		/// <summary>
		/// Called when [state changed].
		/// </summary>
		/// <param name="args">The args.</param>
		private void OnStateChanged(CalendarOperationStateChangedEventArgs args)
		{
			// The pushed state goes through ChangeState, so a repeated value raises nothing.
			this.ChangeState(args.State);
		}


		/// <summary>
		/// Changes the state.
		/// </summary>
		/// <param name="newState">The new state.</param>
		private void ChangeState(CalendarOperationState newState)
		{
			// Only a real transition raises StateChanged and logs. The field is set first, so
			// handlers that read the state see the new value.
			if (this.state != newState)
			{
				this.state = newState;
				this.StateChanged?.Invoke(this, new CalendarOperationStateChangedEventArgs { State = newState });
				this.logger.Log(LogType.Trace, $"{this.name}: State changed: {this.state}");
			}
		}

		/// <summary>
		/// Wakes the up when command dispatcher task is available.
		/// </summary>
		private void WakeUpWhenCommandDispatcherTaskIsAvailable()
		{
			// Blocks on syncRoot until a task is queued or deactivation is requested. Monitor.Wait
			// has no timeout here, so whoever enqueues or cancels must pulse syncRoot or the
			// worker stays blocked.
			lock (this.syncRoot)
			{
				while (this.priorityQueue.Count == 0 && !this.deactivationTokenSource.IsCancellationRequested)
				{
					Monitor.Wait(this.syncRoot);
				}
			}
		}

		#endregion



		#region Overriden Methods

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <returns>System.String.</returns>
		protected override string GetName()
		{
			// Gives e.g. "CalendarCommandDispatcher (Work)" when the configured calendar name is
			// "Work".
			return this.GetType().Name + " (" +
				this.accountSettingsService.GetValue<string>(CalendarAccountSettingsDefinitions.CalendarName) + ")";
		}


		/// <summary>
		/// Called when [authentication error].
		/// </summary>
		/// <param name="eventArgs">The <see cref="AuthenticationErrorEventArgs"/> instance containing the event data.</param>
		protected override void OnAuthenticationError(AuthenticationErrorEventArgs eventArgs)
		{
			// The state is set before the event is raised, so handlers observe
			// AuthenticationFailed.
			this.ChangeState(CalendarOperationState.AuthenticationFailed);
			this.RaiseAuthenticationError(new AuthenticationErrorEventArgs(eventArgs.Message, eventArgs.ConnectionType));
		}

		/// <summary>
		/// Called when [connection disconnected].
		/// </summary>
		protected override void OnConnectionDisconnected()
		{
			this.logger.Log(LogType.Warning, "Lost connection to Calendar Server.");

			// Disconnected makes the next worker pass reconnect before it runs queued tasks.
			this.ChangeState(CalendarOperationState.Disconnected);
		}


		/// <summary>
		/// Threads the worker.
		/// </summary>
		/// <param name="data">The data.</param>
		protected override void ThreadWorker(object data)
		{
			this.logger.Log(LogType.Debug, "CommandDispatcher thread started");

			try
			{
				// Each pass reconnects if needed, drains the queue, then sleeps until more work
				// arrives or deactivation is requested.
				while (!this.deactivationTokenSource.IsCancellationRequested)
				{
					try
					{
						// Reconnect first so that queued tasks are not run against a lost server
						// or rejected credentials.
						if ((this.state == CalendarOperationState.Disconnected) || (this.state == CalendarOperationState.AuthenticationFailed))
						{
							this.EnterReconnectionLoop();
						}

						this.ExecuteQueueTasks();

						// Waits only when Connected or Idle. In any other state the loop goes
						// round again at once and re-checks whether to reconnect.
						if ((this.state == CalendarOperationState.Connected) || (this.state == CalendarOperationState.Idle))
						{
							// Skips the wait once deactivation is requested so the thread can
							// exit.
							if (!this.deactivationTokenSource.IsCancellationRequested)
							{
								this.WakeUpWhenCommandDispatcherTaskIsAvailable();
							}
						}
					}
					catch (ConnectionAuthenticationException exception)
					{
						this.logger.Log(LogType.Warning, "CalendarCommandDispatcher.EnterReconnectionLoop(): Authentication error!");
						this.logger.LogException(exception);

						// A sign-in failure ends the worker. Report it as a Dav error, then cancel
						// so the loop exits instead of retrying.
						this.OnAuthenticationError(new AuthenticationErrorEventArgs(exception.Message, Organizer.Common.Enums.ConnectionType.Dav));

						this.deactivationTokenSource.Cancel();
					}
					catch (RequestForbiddenException exception)
					{
						this.logger.Log(LogType.Warning, "CalendarCommandDispatcher.EnterReconnectionLoop(): Forbidden error!");
						this.logger.LogException(exception);

						// A forbidden response is reported exactly like a sign-in failure and also
						// stops the worker.
						this.OnAuthenticationError(new AuthenticationErrorEventArgs(exception.Message, Organizer.Common.Enums.ConnectionType.Dav));

						this.deactivationTokenSource.Cancel();
					}
					catch (Exception exception)
					{
						// Any other error is only logged. The state is left as it was, and the
						// next pass decides whether to reconnect.
						this.logger.LogException(exception);
					}
				}
			}
			finally
			{
				// Logged on every exit, including when an exception escapes the loop.
				this.logger.Log(LogType.Debug, "Exit CommandDispatcher thread");
			}
		}

		/// <summary>
		/// Called when [event synchronization completed].
		/// </summary>
		/// <param name="eventArgs">The <see cref="EventSynchronizationCompletedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnEventSynchronizationCompleted(EventSynchronizationCompletedEventArgs eventArgs)
		{
			// Forwarded with this dispatcher as sender and the same args instance.
			this.EventSynchronizationCompleted?.Invoke(this, eventArgs);
		}

		/// <summary>
		/// Called when [activation].
		/// </summary>
		protected override void OnActivation()
		{
			// The subscriptions are collected so OnDeactivation can dispose them all in one call.
			this.subscriptions.Clear();
			this.subscriptions.Add(this.stateChangedObservable.Subscribe(this.OnStateChanged));
			this.subscriptions.Add(this.eventSynchronizationCompletedObservable.Subscribe(this.OnEventSynchronizationCompleted));
			this.subscriptions.Add(this.cancelInvitationCreatedObservable.Subscribe(this.OnCancelInvitationCreated));
			this.subscriptions.Add(this.updateInvitationCreatedObservable.Subscribe(this.OnUpdateInvitationCreated));
			this.subscriptions.Add(this.requestInvitationCreatedObservable.Subscribe(this.OnRequestInvitationCreated));
			
			// The subscriptions are in place before base.OnActivation runs.
			base.OnActivation();
		}

		/// <summary>
		/// Called when [deactivation].
		/// </summary>
		protected override void OnDeactivation()
		{
			// Clear disposes every subscription and empties the set, so a later activation adds
			// fresh ones instead of doubling handlers.
			this.subscriptions.Clear();
			base.OnDeactivation();
		}

		/// <summary>
		/// Called when [cancel invitation created].
		/// </summary>
		/// <param name="eventArgs">The <see cref="CancelInvitationEventArgs"/> instance containing the event data.</param>
		protected virtual void OnCancelInvitationCreated(CancelInvitationEventArgs eventArgs)
		{
			// Re-raised with this dispatcher as sender. The args are passed through unchanged.
			this.CancelInvitationCreated?.Invoke(this, eventArgs);
		}

		/// <summary>
		/// Called when [update invitation created].
		/// </summary>
		/// <param name="eventArgs">The <see cref="UpdateInvitationEventArgs"/> instance containing the event data.</param>
		protected virtual void OnUpdateInvitationCreated(UpdateInvitationEventArgs eventArgs)
		{
			this.UpdateInvitationCreated?.Invoke(this, eventArgs);
		}

		/// <summary>
		/// Called when [request invitation created].
		/// </summary>
		/// <param name="eventArgs">The <see cref="RequestInvitationEventArgs"/> instance containing the event data.</param>
		protected virtual void OnRequestInvitationCreated(RequestInvitationEventArgs eventArgs)
		{
			this.RequestInvitationCreated?.Invoke(this, eventArgs);
		}

		#endregion

		#region Fields

		/// <summary>
		/// Holds the enum's default value until the first ChangeState.
		/// </summary>
		private CalendarOperationState state;
		private readonly CompositeDisposable subscriptions = new CompositeDisposable();
		private readonly IObservable<CalendarOperationStateChangedEventArgs> stateChangedObservable;
		private readonly IObservable<EventSynchronizationCompletedEventArgs> eventSynchronizationCompletedObservable;
		private readonly IAccountSettingsService accountSettingsService;
		private readonly IStatelessConnectionTester connectionTester;
		private readonly IObservable<CancelInvitationEventArgs> cancelInvitationCreatedObservable;
		private readonly IObservable<UpdateInvitationEventArgs> updateInvitationCreatedObservable;
		private readonly IObservable<RequestInvitationEventArgs> requestInvitationCreatedObservable;

		#endregion
	}

	#endregion
}

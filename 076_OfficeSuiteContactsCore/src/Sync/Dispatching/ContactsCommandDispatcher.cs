/*
 * Runs a background worker loop that executes queued commands and follows the operation state
 * pushed through an observable. When the state is Disconnected or AuthenticationFailed, the loop
 * first retries the connection every two seconds. When the state is Connected or Idle, it blocks
 * on syncRoot until work arrives or deactivation is requested. Authentication and forbidden errors
 * raise an authentication error and cancel the deactivation source, which ends the thread.
 * Subscriptions are rebuilt on activation and cleared on deactivation.
 */
using System;
using System.Threading;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Enums;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Contacts.Core.Sync.Commands.ServerToClient;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http.Exceptions;

namespace OfficeSuite.Contacts.Core.Sync.Dispatching
{
	internal class ContactsCommandDispatcher : CommandDispatcher, IContactsCommandDispatcher
	{
		private readonly IObservable<ContactsOperationStateChangedEventArgs> stateChangedObservable;
		private readonly IObservable<ContactsSynchronizationCompletedEventArgs> contactsSynchronizationCompletedObservable;
		private readonly IAccountSettingsService accountSettingsService;
		private readonly IStatelessConnectionTester connectionTester;
		/// <summary>
		/// The last state seen, either from the observable or set directly by the error handlers;
		/// ThreadWorker uses it to decide whether to reconnect or sleep.
		/// </summary>
		private ContactsOperationState state;
		private readonly CompositeDisposable subscriptions = new CompositeDisposable();

		public event EventHandler<ContactsOperationStateChangedEventArgs> StateChanged;
		public event EventHandler<ContactsSynchronizationCompletedEventArgs> ContactsSynchronizationCompleted;

		/// <summary>
		/// The pause between connection attempts, cut short if deactivation is signalled.
		/// </summary>
		private int ReconnectTimeoutMilliseconds { get; } = 2000;

		public ContactsCommandDispatcher(IDispatcher uiDispatcher, ILogger logger, IAccountSettingsService accountSettingsService,
			IObservable<ContactsOperationStateChangedEventArgs> stateChangedObservable,
			IObservable<ContactsSynchronizationCompletedEventArgs> contactsSynchronizationCompletedObservable,
			IStatelessConnectionTester connectionTester,
			ICommandBus commandBus)
			: base(uiDispatcher, logger, commandBus)
		{
			this.stateChangedObservable = stateChangedObservable;
			// Subscribes once at construction; OnActivation clears this subscription and adds it
			// again together with the completion subscription.
			this.subscriptions.Add(stateChangedObservable.Subscribe(this.OnStateChanged));
			this.accountSettingsService = accountSettingsService;
			this.connectionTester = connectionTester;
			this.contactsSynchronizationCompletedObservable = contactsSynchronizationCompletedObservable;
		}

		/// <summary>
		/// Exits only when Connect returns or deactivation is requested. Authentication and
		/// forbidden exceptions are rethrown to ThreadWorker, while any other failure waits before
		/// the next attempt.
		/// </summary>
		private void EnterReconnectionLoop()
		{
			var connected = false;
			while (!connected && !this.DeactivationToken.IsCancellationRequested)
			{
				try
				{
					this.connectionTester.Connect(this.DeactivationToken);
					connected = true;
				}
				catch (ConnectionAuthenticationException)
				{
					throw;
				}
				catch (RequestForbiddenException)
				{
					throw;
				}
				catch (ConnectionDisconnectedException)
				{
					// WaitOne on the token's wait handle returns as soon as cancellation is
					// signalled, so shutdown does not wait out the full two seconds.
					this.DeactivationToken.WaitHandle.WaitOne(this.ReconnectTimeoutMilliseconds);
				}
				catch (System.Exception)
				{
					this.DeactivationToken.WaitHandle.WaitOne(this.ReconnectTimeoutMilliseconds);
				}
			}
		}

		private void OnStateChanged(ContactsOperationStateChangedEventArgs args)
		{
			this.ChangeState(args.State);
		}

		/// <summary>
		/// Raises StateChanged and logs only on a real transition, so repeating the same state is
		/// silent.
		/// </summary>
		private void ChangeState(ContactsOperationState newState)
		{
			 if (this.state != newState)
			{
				this.state = newState;
				
				// Copying the delegate to a local first means an unsubscribe between the null
				// check and the call cannot leave it null.
				var stateChanged = this.StateChanged;
				if (stateChanged!= null)
				{
					stateChanged(this, new ContactsOperationStateChangedEventArgs { State = newState });
				}
				
				this.logger.Log(LogType.Verbose, $"{this.name}: State changed: {this.state}");
			}
		}

		private void WakeUpWhenCommandDispatcherTaskIsAvailable()
		{
			lock (this.syncRoot)
			{
				// Monitor.Wait releases syncRoot while blocked and returns only after a pulse on
				// syncRoot. The loop then checks the queue and the token again before leaving.
				while (this.priorityQueue.Count == 0 && !this.deactivationTokenSource.IsCancellationRequested) // wait if there is no task and token is not canceled
				{
					Monitor.Wait(this.syncRoot);
				}
			}
		}

		protected override string GetName()
		{
			// Adds the account's display name, so log lines from several accounts can be told
			// apart.
			return this.GetType().Name +
			       $" ({this.accountSettingsService.GetValue<string>(ContactsAccountSettingsDefinitions.ContactsDisplayName)})";
		}

		protected override void OnAuthenticationError(AuthenticationErrorEventArgs eventArgs)
		{
			// Sets the state before raising the event, so handlers already see
			// AuthenticationFailed.
			this.ChangeState(ContactsOperationState.AuthenticationFailed);
			this.RaiseAuthenticationError(new AuthenticationErrorEventArgs(eventArgs.Message, eventArgs.ConnectionType));
		}

		protected override void OnConnectionDisconnected()
		{
			this.logger.Log(LogType.Error, "Lost connection to Contacts Server.");
			this.ChangeState(ContactsOperationState.Disconnected);
		}

		protected override void ThreadWorker(object data)
		{
			this.logger.Log(LogType.Debug, "ContactsCommandDispatcher thread started");
			try
			{
				while (!this.deactivationTokenSource.IsCancellationRequested)
				{
					try
					{
						// Nothing in this loop resets the state after a successful connect. If the
						// state is still Disconnected on the next pass, the loop reconnects again
						// instead of waiting.
						if (this.state == ContactsOperationState.Disconnected || this.state == ContactsOperationState.AuthenticationFailed)
						{
							this.EnterReconnectionLoop();
						}

						this.ExecuteQueueTasks();
						// Sleeps only in Connected or Idle. In any other state, such as
						// SyncingFolders, the loop runs again at once.
						if (this.state == ContactsOperationState.Connected || this.state == ContactsOperationState.Idle)
						{
							if (!this.deactivationTokenSource.IsCancellationRequested)
								this.WakeUpWhenCommandDispatcherTaskIsAvailable();
						}
					}
					catch (ConnectionAuthenticationException ex)
					{
						this.logger.Log(LogType.Error, "ContactsCommandDispatcher.EnterReconnectionLoop(): Authentication error!");
						this.logger.LogException(ex);

						this.OnAuthenticationError(new AuthenticationErrorEventArgs(ex.Message, ConnectionType.Contacts));

						// Cancelling the deactivation source ends the outer while loop, so the
						// thread stops after an authentication failure.
						this.deactivationTokenSource.Cancel();
					}
					catch (RequestForbiddenException ex)
					{
						this.logger.Log(LogType.Error, "ContactsCommandDispatcher.EnterReconnectionLoop(): Forbidden error!");
						this.logger.LogException(ex);

						this.OnAuthenticationError(new AuthenticationErrorEventArgs(ex.Message, ConnectionType.Contacts));

						this.deactivationTokenSource.Cancel();
					}
					catch (Exception e)
					{
						this.logger.LogException(e);
					}
				}
			}
			finally
			{
				this.logger.Log(LogType.Debug, "Exit CommandDispatcher thread");
			}
		}

		protected virtual void OnEventSynchronizationCompleted(ContactsSynchronizationCompletedEventArgs eventArgs)
		{
			var contactsSynchronizationCompleted = this.ContactsSynchronizationCompleted;
			if (contactsSynchronizationCompleted != null)
			{
				contactsSynchronizationCompleted(this, eventArgs);
			}
		}

		protected override void OnActivation()
		{
			// Clearing first keeps a repeated activation from subscribing twice to the same
			// observable.
			this.subscriptions.Clear();
			this.subscriptions.Add(this.stateChangedObservable.Subscribe(this.OnStateChanged));
			this.subscriptions.Add(this.contactsSynchronizationCompletedObservable.Subscribe(this.OnEventSynchronizationCompleted));
			base.OnActivation();
		}

		protected override void OnDeactivation()
		{
			this.subscriptions.Clear();
			base.OnDeactivation();
		}
	}
}

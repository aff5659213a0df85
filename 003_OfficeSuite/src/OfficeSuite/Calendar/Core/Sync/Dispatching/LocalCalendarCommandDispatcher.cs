namespace OfficeSuite.Calendar.Core.Sync.Dispatching
{
	using System;
	using System.Reactive.Disposables;
	using System.Threading;
	using System.Threading.Tasks;

	using OfficeSuite.Calendar.Common;
	using OfficeSuite.Calendar.Core.EventArguments;
	using OfficeSuite.Organizer.Common.EventArguments;
	using OfficeSuite.Organizer.Core.Enums;
	using OfficeSuite.Organizer.Core.Sync.Commands;
	using OfficeSuite.Organizer.Core.Sync.Dispatching;

	/// <summary>
	/// Accepts commands without running them. Only the invitation events are forwarded.
	/// StateChanged, AuthenticationError and EventSynchronizationCompleted are never raised by this
	/// class.
	/// </summary>
	public class LocalCalendarCommandDispatcher : ICalendarCommandDispatcher
	{
		public LocalCalendarCommandDispatcher(
			IObservable<CancelInvitationEventArgs> cancelInvitationCreatedObservable,
			IObservable<UpdateInvitationEventArgs> updateInvitationCreatedObservable,
			IObservable<RequestInvitationEventArgs> requestInvitationCreatedObservable)
		{
			this.cancelInvitationCreatedObservable = cancelInvitationCreatedObservable;
			this.updateInvitationCreatedObservable = updateInvitationCreatedObservable;
			this.requestInvitationCreatedObservable = requestInvitationCreatedObservable;
		}

		#region Public Events

		/// <summary>
		/// Occurs when [state changed].
		/// </summary>
		public event EventHandler<CalendarOperationStateChangedEventArgs> StateChanged;

		public event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;

		/// <summary>
		/// Occurs when [event synchronization completed].
		/// </summary>
		public event EventHandler<EventSynchronizationCompletedEventArgs> EventSynchronizationCompleted;

		/// <summary>
		/// Occurs when [cancel invitation created].
		/// </summary>
		public event EventHandler<CancelInvitationEventArgs> CancelInvitationCreated;

		/// <summary>
		/// Occurs when [request invitation created].
		/// </summary>
		public event EventHandler<RequestInvitationEventArgs> RequestInvitationCreated;

		/// <summary>
		/// Occurs when [update invitation created].
		/// </summary>
		public event EventHandler<UpdateInvitationEventArgs> UpdateInvitationCreated;

		#endregion

		/// <summary>
		/// Always reports active, whether or not Activate or Deactivate has been called.
		/// </summary>
		public bool Active => true;
		public void Activate()
		{
			// Only the three invitation streams are subscribed. There is no state or
			// synchronization source here.
			this.subscriptions.Add(this.cancelInvitationCreatedObservable.Subscribe(this.OnCancelInvitationCreated));
			this.subscriptions.Add(this.updateInvitationCreatedObservable.Subscribe(this.OnUpdateInvitationCreated));
			this.subscriptions.Add(this.requestInvitationCreatedObservable.Subscribe(this.OnRequestInvitationCreated));
		}

		/// <summary>
		/// Runs Activate synchronously and returns a task that has already completed.
		/// </summary>
		public Task ActivateAsync()
		{
			this.Activate();
			return Task.CompletedTask;
		}

		public void Deactivate()
		{
			this.subscriptions.Clear();
		}

		public Task DeactivateAsync()
		{
			this.Deactivate();
			return Task.CompletedTask;
		}

		/// <summary>
		/// The command is dropped. The priority and cancellation token are ignored, and the task is
		/// already complete.
		/// </summary>
		public Task PostAsync<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default) where TCommand : ICommand
		{
			return Task.CompletedTask;
		}

		public Task<TResult> PostAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default) where TCommand : ICommand<TResult>
		{
			// Callers get default(TResult) rather than a real result. For example,
			// QueryFreeBusyCommand yields null, not an empty sequence, and
			// SyncDatasetFromServerCommand yields the enum's default value.
			return Task.FromResult(default(TResult));
		}

		/// <summary>
		/// Called when [cancel invitation created].
		/// </summary>
		/// <param name="eventArgs">The <see cref="CancelInvitationEventArgs"/> instance containing the event data.</param>
		protected virtual void OnCancelInvitationCreated(CancelInvitationEventArgs eventArgs)
		{
			// Re-raised with this dispatcher as sender and the same args instance.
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

		private readonly CompositeDisposable subscriptions = new CompositeDisposable();
		private readonly IObservable<CancelInvitationEventArgs> cancelInvitationCreatedObservable;
		private readonly IObservable<UpdateInvitationEventArgs> updateInvitationCreatedObservable;
		private readonly IObservable<RequestInvitationEventArgs> requestInvitationCreatedObservable;
	}
}

/*
 * Re-raises invitation notifications from three observables as .NET events, while reporting a
 * fixed active, connected and idle state and finishing every command at once without doing any
 * work. ActivateAsync subscribes the three On… raisers and keeps the subscriptions in one shared
 * CompositeDisposable. DeactivateAsync disposes them, so invitation events flow only between an
 * activation and the next deactivation. The other declared events are never raised by this class.
 */
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Tasks;
using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using ICalendarSpooler = OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Dispatching.ICalendarSpooler;

namespace OfficeSuite.Calendar.Core.Sync.Dispatching;

public class LocalCalendarSpooler : ISpooler, ICalendarSpooler
{
	#region Construction

	/// <summary>
	/// Only stores the observables; nothing is subscribed until ActivateAsync runs, so
	/// notifications pushed before activation are not forwarded.
	/// </summary>
	public LocalCalendarSpooler(
		IObservable<CancelInvitationEventArgs> cancelInvitationCreatedObservable,
		IObservable<UpdateInvitationEventArgs> updateInvitationCreatedObservable,
		IObservable<RequestInvitationEventArgs> requestInvitationCreatedObservable)
	{
		this.cancelInvitationCreatedObservable = cancelInvitationCreatedObservable;
		this.updateInvitationCreatedObservable = updateInvitationCreatedObservable;
		this.requestInvitationCreatedObservable = requestInvitationCreatedObservable;
	}

	#endregion

	#region Events

	/// <inheritdoc/>
	public event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;

	/// <inheritdoc/>
	public event EventHandler<EventSynchronizationCompletedEventArgs> EventSynchronizationCompleted;

	/// <inheritdoc/>
	public event EventHandler<CancelInvitationEventArgs> CancelInvitationCreated;

	/// <inheritdoc/>
	public event EventHandler<RequestInvitationEventArgs> RequestInvitationCreated;

	/// <inheritdoc/>
	public event EventHandler<UpdateInvitationEventArgs> UpdateInvitationCreated;

	/// <inheritdoc/>
	public event EventHandler<EventArgs> NetworkStatusChanged;

	/// <inheritdoc/>
	public event EventHandler<EventArgs> OperationStatusChanged;

	/// <inheritdoc/>
	public event EventHandler<SpoolerErrorEventArgs> Error;

	/// <inheritdoc/>
	public event EventHandler<SpoolerFolderSynchronizationCompleted> FolderSynchronizationCompleted;

	#endregion

	#region Properties

	/// <inheritdoc/>
	public bool Active => true;

	/// <inheritdoc/>
	public NetworkStatus NetworkStatus => NetworkStatus.Connected;

	/// <inheritdoc/>
	public OperationStatus OperationStatus => OperationStatus.Idle;

	#endregion

	#region Methods

	/// <summary>
	/// Runs for each value from the cancel observable once activated. The null-conditional invoke
	/// means a notification with no handlers attached is dropped rather than throwing; the method
	/// is virtual so a subclass can intercept it.
	/// </summary>
	protected virtual void OnCancelInvitationCreated(CancelInvitationEventArgs eventArgs)
	{
		CancelInvitationCreated?.Invoke(this, eventArgs);
	}

	protected virtual void OnUpdateInvitationCreated(UpdateInvitationEventArgs eventArgs)
	{
		UpdateInvitationCreated?.Invoke(this, eventArgs);
	}

	protected virtual void OnRequestInvitationCreated(RequestInvitationEventArgs eventArgs)
	{
		RequestInvitationCreated?.Invoke(this, eventArgs);
	}

	/// <summary>
	/// Completes at once with default(TResult), which is null for reference types and zero for
	/// numbers, without reading the command, priority or token.
	/// </summary>
	Task<TResult> ISpooler.ExecuteCommandAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken)
	{
		return Task.FromResult<TResult>(default);
	}

	/// <summary>
	/// Completes immediately; the command is not run or queued.
	/// </summary>
	Task ISpooler.ExecuteCommandAsync<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken)
	{
		return Task.CompletedTask;
	}

	/// <summary>
	/// Reports every command as pending, whatever is passed in.
	/// </summary>
	bool ICalendarSpooler.IsCommandPending<TCommand>(TCommand command)
	{
		return true;
	}

	#endregion

	#region IAsyncActivatable

	/// <summary>
	/// Each Subscribe result goes into the shared set so DeactivateAsync can dispose it. Calling
	/// this twice without deactivating adds a second set of subscriptions, and each notification is
	/// then raised twice. The token is not consulted.
	/// </summary>
	public Task ActivateAsync(CancellationToken cancellationToken)
	{
		subscriptions.Add(cancelInvitationCreatedObservable.Subscribe(OnCancelInvitationCreated));
		subscriptions.Add(updateInvitationCreatedObservable.Subscribe(OnUpdateInvitationCreated));
		subscriptions.Add(requestInvitationCreatedObservable.Subscribe(OnRequestInvitationCreated));

		return Task.CompletedTask;
	}

	/// <summary>
	/// CompositeDisposable.Clear disposes every stored subscription and empties the set without
	/// disposing the set itself, so a later ActivateAsync can reuse it.
	/// </summary>
	public Task DeactivateAsync(CancellationToken cancellationToken)
	{
		subscriptions.Clear();

		return Task.CompletedTask;
	}

	#endregion

	#region Fields

	private readonly IObservable<CancelInvitationEventArgs> cancelInvitationCreatedObservable;
	private readonly IObservable<UpdateInvitationEventArgs> updateInvitationCreatedObservable;
	private readonly IObservable<RequestInvitationEventArgs> requestInvitationCreatedObservable;

	/// <summary>
	/// Written by ActivateAsync and emptied by DeactivateAsync.
	/// </summary>
	private readonly CompositeDisposable subscriptions = new();

	#endregion
}

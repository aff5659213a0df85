/*
 * Acts as the CalDav calendar's command spooler: it sets the operation status each command runs
 * under and re-raises four injected event streams as ordinary .NET events with the spooler as
 * sender. The streams are stored at construction but only subscribed in OnActivatedAsync, and the
 * subscriptions are released again in OnDeactivatedAsync, so handlers of the four events hear
 * nothing outside that window. After a server-to-client folder sync command runs, it also reports
 * that the folder's synchronization has completed.
 */
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Spooling;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Core.Tasks;
using QuareFen;
using QuareFen.Telemetry;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Dispatching;

internal class CalDavCalendarSpooler : OrganizerSpoolerBase, ICalendarSpooler
{
    /// <summary>
    /// Holds the four subscriptions made at activation so that deactivation can release them in one
    /// call.
    /// </summary>
    private readonly CompositeDisposable subscriptions = new CompositeDisposable();
    /// <summary>
    /// These sources are only stored here; nothing listens to them until OnActivatedAsync
    /// subscribes.
    /// </summary>
    private readonly IObservable<CancelInvitationEventArgs> cancelInvitationCreatedObservable;
    private readonly IObservable<UpdateInvitationEventArgs> updateInvitationCreatedObservable;
    private readonly IObservable<RequestInvitationEventArgs> requestInvitationCreatedObservable;
    private readonly IObservable<EventSynchronizationCompletedEventArgs> eventSynchronizationCompletedObservable;

    public CalDavCalendarSpooler(
        ILogger logger,
        ITelemetry telemetry,
        ICommandBus commandBus,
        IThreadExecutionContext executionContext,
        IStatelessConnectionTester connectionTester,
        IObservable<CancelInvitationEventArgs> cancelInvitationCreatedObservable,
        IObservable<UpdateInvitationEventArgs> updateInvitationCreatedObservable,
        IObservable<RequestInvitationEventArgs> requestInvitationCreatedObservable,
        IObservable<EventSynchronizationCompletedEventArgs> eventSynchronizationCompletedObservable) :
        base(logger, telemetry, commandBus, executionContext, connectionTester)
    {
        this.cancelInvitationCreatedObservable = cancelInvitationCreatedObservable;
        this.updateInvitationCreatedObservable = updateInvitationCreatedObservable;
        this.requestInvitationCreatedObservable = requestInvitationCreatedObservable;
        this.eventSynchronizationCompletedObservable = eventSynchronizationCompletedObservable;
    }

    /// <summary>
    /// Raised from OnEventSynchronizationCompleted whenever the injected stream emits while the
    /// spooler is active.
    /// </summary>
    public event EventHandler<EventSynchronizationCompletedEventArgs>? EventSynchronizationCompleted;

    public event EventHandler<CancelInvitationEventArgs>? CancelInvitationCreated;

    public event EventHandler<UpdateInvitationEventArgs>? UpdateInvitationCreated;

    public event EventHandler<RequestInvitationEventArgs>? RequestInvitationCreated;

    /// <summary>
    /// Sets the operation status that each command runs under. Any command type not listed here throws, so
    /// each new command type needs its own case.
    /// </summary>
    protected override OperationStatus GetOperationStatus(ICommand command)
    {
        // A null command matches no type pattern and reaches the discard arm, so it throws too;
        // the null-conditional keeps the message from failing, leaving the type name empty.
        return command switch
        {
            SyncClientToServerCommand => OperationStatus.SyncingData,
            SyncFolderServerToClientCommand => OperationStatus.SyncingData,
            SyncFolderTreeCommand => OperationStatus.SyncingData,
            AuthenticateCommand => OperationStatus.Working,
            MigrateLocalAccountCommand => OperationStatus.SyncingData,
            QueryFreeBusyCommand => OperationStatus.Working,

            _ => throw new InvalidOperationException($"Command of type {command?.GetType().Name} is not defined")
        };
    }

    protected override Task OnActivatedAsync(CancellationToken cancellationToken)
    {
        // Subscribing before the base activation runs means events emitted during that step are
        // already forwarded.
        subscriptions.Add(eventSynchronizationCompletedObservable.Subscribe(OnEventSynchronizationCompleted));
        subscriptions.Add(cancelInvitationCreatedObservable.Subscribe(OnCancelInvitationCreated));
        subscriptions.Add(updateInvitationCreatedObservable.Subscribe(OnUpdateInvitationCreated));
        subscriptions.Add(requestInvitationCreatedObservable.Subscribe(OnRequestInvitationCreated));

        return base.OnActivatedAsync(cancellationToken);
    }

    protected override Task OnDeactivatedAsync(CancellationToken cancellationToken)
    {
        // Subscriptions are released before the base deactivation runs, and the next activation
        // adds a fresh set.
        subscriptions.Clear();

        return base.OnDeactivatedAsync(cancellationToken);
    }

    /// <summary>
    /// Virtual so a subclass can intercept forwarding; the null-conditional invoke does nothing
    /// when no handler is attached.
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

    protected virtual void OnEventSynchronizationCompleted(EventSynchronizationCompletedEventArgs eventArgs)
    {
        EventSynchronizationCompleted?.Invoke(this, eventArgs);
    }

    /// <summary>
    /// The base handling runs first, and only after that is the folder-completed notice raised.
    /// </summary>
    protected override void OnCommandExecuted(ICommand command, CommandExecutionContext context)
    {
        base.OnCommandExecuted(command, context);

        switch (command)
        {
            // Only server-to-client folder syncs trigger the notice; every other command gets just
            // the base handling.
            case SyncFolderServerToClientCommand synchronizeFolderB2ACommand:
                {
                    // No timestamp is passed, so the notice carries a null DateTime.
                    RaiseFolderSynchronizationCompleted(synchronizeFolderB2ACommand.FolderId, default(DateTime?));
                    break;
                }
        }
    }

    /// <summary>
    /// The explicit implementation is only reachable through ICalendarSpooler and forwards straight
    /// to the base IsCommandPending.
    /// </summary>
    bool ICalendarSpooler.IsCommandPending<TCommand>(TCommand command)
    {
        return IsCommandPending(command);
    }
}

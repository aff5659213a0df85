/*
 * Turns Exchange server notifications and connection events into queued mail synchronization
 * commands for one mail account. Streaming item events are grouped by folder, matched to local
 * folder rows by remote id, and queued as immediate item syncs. Folder content, hierarchy and
 * subscription events queue background folder or tree syncs, and going online queues sending the
 * outbox. Commands run through the inherited ExecuteCommandAsync, and the returned tasks are
 * handed to Forget with the logger instead of being awaited. Each call to GetContext builds a new
 * execution context around ExchangeService, with a worker cap read from settings.
 */
using Microsoft.Exchange.WebServices.Data;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Configuration;
using OfficeSuite.Mail.Core.EventArguments;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Core.Smtp.Commands;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Spooling;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Mail.Commands;
using OfficeSuite.Organizer.Exchange.Notifications;

namespace OfficeSuite.Organizer.Exchange.Mail.Dispatching;

/// <summary>
/// Overrides the ExchangeSpooler hooks below to map server changes to mail commands and to build
/// the Exchange execution context for each command.
/// </summary>
internal class ExchangeMailSpooler : ExchangeSpooler<ExchangeCommandExecutionContext>, IExchangeMailSpooler
{
    private readonly IExchangeSettings exchangeSettings;
    private readonly IMailAccountDbContext mailAccountDbContext;

    /// <summary>
    /// Guards reads and writes of selectedFolderId in the SelectedFolderId property.
    /// </summary>
    private object syncRoot = new object();
    private volatile int selectedFolderId;
    /// <summary>
    /// A value of -1 means the setting has not been read yet. GetContext replaces it on first use,
    /// and once it holds zero or more, later changes to the setting are not read again.
    /// </summary>
    private int maxNumberOfParallelWorkers = -1;

    public ExchangeMailSpooler(
        OfficeSuite.Framework.ILogger logger,
        ITelemetry telemetry,
        ICommandBus commandBus,
        IThreadExecutionContext threadExecutionContext,
        Func<ExchangeService> exchangeServiceFactory,
        IExchangeSettings exchangeSettings,
        IMailAccountDbContext mailAccountDbContext,
        IStreamingNotifications streamingNotifications)
        : base(logger, telemetry, commandBus, threadExecutionContext, exchangeServiceFactory, streamingNotifications)
    {
        this.exchangeSettings = exchangeSettings;
        this.mailAccountDbContext = mailAccountDbContext;
        // Reacts to network status changes raised by the base class so that the outbox is sent
        // when the connection comes back.
        NetworkStatusChanged += ExchangeMailSpooler_NetworkStatusChanged;

        streamingNotifications.NotificationsReceived += StreamingNotifications_NotificationsReceived;
    }

    /// <summary>
    /// Handles a batch of streaming events in four passes, one each for new mail, modified, deleted
    /// and moved events. Within each pass, item ids are grouped by parent folder, so each folder
    /// gets one sync command with the ids in the matching argument slot. Events that are not
    /// ItemEvent instances, such as folder events, are ignored here.
    /// </summary>
    private void StreamingNotifications_NotificationsReceived(object sender, IEnumerable<NotificationEvent> e)
    {
        GetFoldersForNotificationsSubscribe().Select(f => f.UniqueId).ToList();

        foreach (var newItemIdsFolderGroup in e
            .OfType<ItemEvent>()
            .Where(i => i.EventType == EventType.NewMail)
            .GroupBy(ie => ie.ParentFolderId.UniqueId, ie => ie.ItemId.UniqueId))
        {
            // Loads all folders and scans them in memory for the one whose RemoteId equals the
            // group key. A folder that is unknown locally yields null, and its events are dropped.
            var folder = mailAccountDbContext.Folders.AsEnumerable().FirstOrDefault(f => f.RemoteId == newItemIdsFolderGroup.Key);
            if (folder != null)
            {
                // The positional arguments are new, updated and deleted ids, and only the new ids
                // are set here. The command runs at Immediate priority with ReplacePending, and
                // the handler returns without waiting for it.
                this.ExecuteCommandAsync(new SyncItemsServerToClientCommand(folder, newItemIdsFolderGroup, null, null), ExecutionPriority.Immediate, OrderingBehavior.ReplacePending, CancellationToken.None).Forget(logger);
            }
        }

        foreach (var updatedItemIdsFolderGroup in e
            .OfType<ItemEvent>()
            .Where(i => i.EventType == EventType.Modified)
            .GroupBy(ie => ie.ParentFolderId.UniqueId, ie => ie.ItemId.UniqueId))
        {
            var folder = mailAccountDbContext.Folders.AsEnumerable().FirstOrDefault(f => f.RemoteId == updatedItemIdsFolderGroup.Key);
            if (folder != null)
            {
                this.ExecuteCommandAsync(new SyncItemsServerToClientCommand(folder, null, updatedItemIdsFolderGroup, null), ExecutionPriority.Immediate, OrderingBehavior.ReplacePending, CancellationToken.None).Forget(logger);
            }
        }

        foreach (var deletedItemIdsFolderGroup in e
            .OfType<ItemEvent>()
            .Where(i => i.EventType == EventType.Deleted)
            .GroupBy(ie => ie.ParentFolderId.UniqueId, ie => ie.ItemId.UniqueId))
        {
            var folder = mailAccountDbContext.Folders.AsEnumerable().FirstOrDefault(f => f.RemoteId == deletedItemIdsFolderGroup.Key);
            if (folder != null)
            {
                this.ExecuteCommandAsync(new SyncItemsServerToClientCommand(folder, null, null, deletedItemIdsFolderGroup), ExecutionPriority.Immediate, OrderingBehavior.ReplacePending, CancellationToken.None).Forget(logger);
            }
        }

        // Moved events are keyed by the old parent folder and the old item id. Below they are
        // queued in the deleted slot, so a move is handled as a removal from the source folder.
        foreach (var movedOldItemIdsFolderGroup in e
            .OfType<ItemEvent>()
            .Where(i => i.EventType == EventType.Moved)
            .GroupBy(ie => ie.OldParentFolderId.UniqueId, ie => ie.OldItemId.UniqueId))
        {
            var folder = mailAccountDbContext.Folders.AsEnumerable().FirstOrDefault(f => f.RemoteId == movedOldItemIdsFolderGroup.Key);
            if (folder != null)
            {
                this.ExecuteCommandAsync(new SyncItemsServerToClientCommand(folder, null, null, movedOldItemIdsFolderGroup), ExecutionPriority.Immediate, OrderingBehavior.ReplacePending, CancellationToken.None).Forget(logger);
            }
        }
    }

    public event EventHandler<CalendarItemReceivedEventArgs> CalendarItemReceived;

    public event EventHandler<MessageSentEventArgs> MessageSent;

    /// <summary>
    /// Setting the value queues a foreground sync of the selected folder every time, even when the
    /// value is unchanged, using ReplacePending ordering.
    /// </summary>
    public int SelectedFolderId
    {
        get
        {
            lock (syncRoot)
            {
                return selectedFolderId;
            }
        }

        set
        {
            lock (syncRoot)
            {
                if (selectedFolderId != value)
                {
                    selectedFolderId = value;
                }
            }

            this.ExecuteCommandAsync(new SyncFolderServerToClientCommand(selectedFolderId, uiTriggered: false), ExecutionPriority.Foreground, OrderingBehavior.ReplacePending, CancellationToken.None).Forget(logger);
        }
    }

    public int InboxFolderId { get; set; }

    /// <summary>
    /// Only folders with a non-empty RemoteId are subscribed, because a FolderId is built from that
    /// server id.
    /// </summary>
    protected override IEnumerable<FolderId> GetFoldersForNotificationsSubscribe()
    {
        return mailAccountDbContext.Folders.AsEnumerable()
            .Where(f => !string.IsNullOrEmpty(f.RemoteId))
            .Select(x => new FolderId(x.RemoteId))
            .ToArray();
    }

    /// <summary>
    /// Only the commands listed here run on this spooler; all others run with no operation status.
    /// </summary>
    protected override OperationStatus GetOperationStatus(ICommand command)
    {
        switch (command)
        {
            case SyncFolderServerToClientCommand _:
            case SyncFolderTreeCommand _:
            case ExecuteDependentQueueCommand _:
            case OpenFolderCommand _:
            case MoveMessageCommand _:
            case CopyMessageCommand _:
            case CreateFolderCommand _:
            case DeleteFolderCommand _:
            case RenameOrMoveFolderCommand _:
            case SyncFolderClientToServerCommand _:
            case SyncItemsServerToClientCommand _:
                return OperationStatus.Working;

            default:
                return OperationStatus.None;
        }
    }

    public void RaiseCalendarReceived(CalendarItemReceivedEventArgs eventArgs)
    {
        CalendarItemReceived?.Invoke(this, eventArgs);
    }

    /// <summary>
    /// These explicit ISpooler members forward to the class's own ExecuteCommandAsync overloads, so
    /// callers that hold only ISpooler reach the same execution path.
    /// </summary>
    Task<TResult> ISpooler.ExecuteCommandAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken)
    {
        return this.ExecuteCommandAsync<TCommand, TResult>(command, priority, uiCancellationToken);
    }

    /// <summary>
    /// Awaiting the inner call means this task completes when the command does and rethrows any
    /// exception the command raises.
    /// </summary>
    async Task ISpooler.ExecuteCommandAsync<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken)
    {
        await this.ExecuteCommandAsync(command, priority, uiCancellationToken);
    }

    /// <summary>
    /// Translates server folder ids to local ids with FindIdsWhereIn on the RemoteId column, then
    /// queues one background folder sync per match. Ids not found locally are skipped.
    /// </summary>
    protected override void OnFoldersContentChanged(IEnumerable<string> foldersUniqueIds)
    {
        var folderIds = mailAccountDbContext.Folders.FindIdsWhereIn(FolderColumn.RemoteId, foldersUniqueIds.ToArray());
        foreach (var id in folderIds)
        {
            this.ExecuteCommandAsync(new SyncFolderServerToClientCommand((int)id, uiTriggered: false), ExecutionPriority.Background).Forget(logger);
        }
    }

    protected override void OnFoldersHierarchyChanged()
    {
        // Any hierarchy change queues a single background tree sync instead of per-folder work.
        this.ExecuteCommandAsync(new SyncFolderTreeCommand(true), ExecutionPriority.Background).Forget(logger);
    }

    protected override void OnSubscriptionCreated()
    {
        // After a new subscription, every folder that has a server id and is neither the root nor
        // local gets a background sync, with one command per folder.
        var existingFolderIds = mailAccountDbContext.Folders.AsEnumerable()
                .Where(f => !string.IsNullOrEmpty(f.RemoteId) && !f.IsRoot && !f.Local)
                .Select(f => f.Id)
                .ToArray();

        foreach (var id in existingFolderIds)
        {
            this.ExecuteCommandAsync(new SyncFolderServerToClientCommand((int)id, uiTriggered: false), ExecutionPriority.Background).Forget(logger);
        }
    }

    /// <summary>
    /// A new context is created on every call, and only the worker cap is cached between calls.
    /// </summary>
    protected override ExchangeCommandExecutionContext GetContext()
    {
        if (maxNumberOfParallelWorkers < 0)
        {
            maxNumberOfParallelWorkers = exchangeSettings.MaxNumberOfExchangeWorkers;
        }

        var context = new ExchangeCommandExecutionContext(ExchangeService, maxNumberOfParallelWorkers);

        return context;
    }

    /// <summary>
    /// Only a change to Online triggers work, and other statuses are ignored. The outbox send is
    /// queued at Immediate priority.
    /// </summary>
    private void ExchangeMailSpooler_NetworkStatusChanged(object sender, EventArgs e)
    {
        if (NetworkStatus == NetworkStatus.Online)
        {
            this.ExecuteCommandAsync(new SendOutboxMessagesCommand(), ExecutionPriority.Immediate).Forget(logger);
        }
    }

    protected override bool ShouldCancelExecutingCommand(
        ICommand executingCommand,
        ExecutionPriority executingCommandPriority,
        OrderingBehavior orderingBehavior,
        ICommand commandAddedToQueue,
        ExecutionPriority commandAddedToQueuePriority)
    {
        var shouldCancelExecutingCommand = false;

        // A running outbox send is never cancelled by a newly queued command. For any other
        // running command, the base class decides.
        if (executingCommand is not SendOutboxMessagesCommand)
        {
            shouldCancelExecutingCommand = base.ShouldCancelExecutingCommand(
                executingCommand,
                executingCommandPriority,
                orderingBehavior,
                commandAddedToQueue,
                commandAddedToQueuePriority);
        }

        return shouldCancelExecutingCommand;
    }

    /// <summary>
    /// Runs the base handling first. It then reports completion only for folder syncs and folder
    /// opens, passing the folder id and the previous last-sync time held in the context.
    /// </summary>
    protected override void OnCommandExecuted(ICommand command, ExchangeCommandExecutionContext context)
    {
        base.OnCommandExecuted(command, context);

        if (command is FolderCommand folderCommand)
        {
            if (folderCommand is SyncFolderServerToClientCommand ||
                folderCommand is OpenFolderCommand)
            {
                // FolderOldLastSyncDateUtc is read from the same context the command ran with, and
                // the int FolderId is cast to ulong for the event.
                RaiseFolderSynchronizationCompleted((ulong)folderCommand.FolderId, context.FolderOldLastSyncDateUtc);
            }
        }
    }
}

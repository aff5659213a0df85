/*
 * Runs contacts commands against Exchange and turns server notifications into contacts syncs. It
 * subscribes to notifications for every contacts folder that has a RemoteId. Content changes
 * become per-folder server-to-client syncs, hierarchy changes become a folder tree sync, and a
 * newly created subscription becomes syncs of all remote folders that are neither root nor local.
 * All of these commands run at foreground priority without a cancellation token and are not
 * awaited; their tasks are handed to Forget with the logger. After each folder server-to-client
 * sync, it raises the folder synchronization completed notification with that folder's previous
 * last sync date.
 */
using Microsoft.Exchange.WebServices.Data;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Core.Sync.Commands;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Spooling;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Notifications;

namespace OfficeSuite.Organizer.Exchange.Contacts.Dispatching;

internal class ExchangeContactsSpooler : ExchangeSpooler<ExchangeCommandExecutionContext>, IContactsSpooler
{
    #region Fields

    private readonly IContactsAccountDbContext dbContext;
    /// <summary>
    /// This value is passed into every execution context and nothing here changes it, so contacts
    /// commands run with one worker.
    /// </summary>
    private int maxNumberOfParallelWorkers = 1;

    #endregion

    #region Constructor

    public ExchangeContactsSpooler(OfficeSuite.Framework.ILogger logger, ITelemetry telemetry, ICommandBus commandBus,
        IThreadExecutionContext threadExecutionContext, Func<ExchangeService> exchangeServiceFactory,
        IContactsAccountDbContext dbContext, IStreamingNotifications streamingNotifications)
        : base(logger, telemetry, commandBus, threadExecutionContext, exchangeServiceFactory, streamingNotifications)
    {
        this.dbContext = dbContext;
    }

    #endregion

    #region Methods

    #region Api Overrides

    protected override IEnumerable<FolderId> GetFoldersForNotificationsSubscribe()
    {
        // Root and Local folders are included here as long as they have a RemoteId, unlike the
        // folder set that OnSubscriptionCreated syncs.
        return dbContext.Folders.AsEnumerable()
            .Where(f => !string.IsNullOrEmpty(f.RemoteId))
            .Select(x => new FolderId(x.RemoteId))
            .ToArray();
    }

    protected override ExchangeCommandExecutionContext GetContext()
    {
        // A new context is built on each call from the base class's ExchangeService and the fixed
        // worker count.
        return new ExchangeCommandExecutionContext(ExchangeService, maxNumberOfParallelWorkers);
    }

    /// <summary>
    /// Folder tree, server-to-client and client-to-server syncs report SyncingData. Every other command
    /// counts as Idle right away.
    /// </summary>
    protected override OperationStatus GetOperationStatus(ICommand command)
    {
        return command switch
        {
            SyncFolderTreeCommand => OperationStatus.SyncingData,
            SyncFolderServerToClientCommand => OperationStatus.SyncingData,
            SyncClientToServerCommand => OperationStatus.SyncingData,
            _ => OperationStatus.Idle
        };
    }

    protected override void OnFoldersContentChanged(IEnumerable<string> foldersUniqueIds)
    {
        // get folder ids from unique ids
        var foldersIds = dbContext.Folders.FindIdsWhereIn(FolderColumn.RemoteId, foldersUniqueIds.ToArray());
        // Server unique ids are translated to local folder ids through the RemoteId column, and
        // each id returned gets its own sync.
        foreach (var folderId in foldersIds)
        {
            ExecuteCommandAsync(
                    new SyncFolderServerToClientCommand(folderId),
                    ExecutionPriority.Foreground,
                    CancellationToken.None)
                .Forget(logger);
        }
    }

    protected override void OnFoldersHierarchyChanged()
    {
        ExecuteCommandAsync(new SyncFolderTreeCommand(), ExecutionPriority.Foreground, CancellationToken.None)
            .Forget(logger);
    }

    protected override void OnSubscriptionCreated()
    {
        // Folders without a RemoteId, the root, and folders flagged Local are left out. Each
        // remaining folder gets one server-to-client sync per created subscription.
        var foldersIds = dbContext.Folders.AsEnumerable()
            .Where(f => !string.IsNullOrEmpty(f.RemoteId) && !f.IsRoot && !f.Local)
            .Select(f => f.Id)
            .ToArray();

        foreach (var folderId in foldersIds)
        {
            ExecuteCommandAsync(
                    new SyncFolderServerToClientCommand(folderId),
                    ExecutionPriority.Foreground,
                    CancellationToken.None)
                .Forget(logger);
        }
    }

    protected override void OnCommandExecuted(ICommand command, ExchangeCommandExecutionContext context)
    {
        base.OnCommandExecuted(command, context);
        // Only folder server-to-client syncs raise the completion notification. The previous last
        // sync date is read from the same context the command ran with.
        if (command is SyncFolderServerToClientCommand syncFolderServerToClientCommand)
        {
            RaiseFolderSynchronizationCompleted(syncFolderServerToClientCommand.FolderId,
                context.FolderOldLastSyncDateUtc);
        }
    }

    #endregion

    #endregion

    #region Events

    public event EventHandler<OfficeSuite.Contacts.Core.EventArguments.ContactsSynchronizationCompletedEventArgs>?
        ContactsSynchronizationCompleted;

    #endregion
}

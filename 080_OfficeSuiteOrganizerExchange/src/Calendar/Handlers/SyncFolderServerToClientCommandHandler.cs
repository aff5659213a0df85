/*
 * Pulls one calendar folder's content from Exchange into local storage. The command's folder id is
 * looked up in the account database, and a content synchronizer built for the context's Exchange
 * service then processes that folder within the context's parallel worker limit. After that the
 * account's last-sync time is stamped. An unknown folder id only produces a warning, and no sync
 * time is written for it.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Synchronization;
using Folder = OfficeSuite.Calendar.Storage.Entities.Folder;

namespace OfficeSuite.Organizer.Exchange.Calendar.Handlers;

internal class SyncFolderServerToClientCommandHandler : ICommandHandler<SyncFolderServerToClientCommand, ExchangeCommandExecutionContext>
{
    private readonly Func<ExchangeService, IExchangeFolderContentSynchronizer<Folder>> folderContentSynchronizerFactory;
    private readonly ICalendarAccountDbContext dbContext;
    private readonly IAccountSettingsService accountSettingsService;
    private readonly ILogger logger;

    public SyncFolderServerToClientCommandHandler(
        Func<ExchangeService,
        IExchangeFolderContentSynchronizer<Folder>> folderContentSynchronizerFactory,
        ICalendarAccountDbContext dbContext,
        IAccountSettingsService accountSettingsService,
        ILogger logger)
    {
        this.folderContentSynchronizerFactory = folderContentSynchronizerFactory;
        this.dbContext = dbContext;
        this.accountSettingsService = accountSettingsService;
        this.logger = logger;
    }

    public async Task Execute(SyncFolderServerToClientCommand command, ExchangeCommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        var exchangeService = context.ExchangeService;
        var folderSynchronizer = folderContentSynchronizerFactory(exchangeService);
        // A null result from this lookup selects the warning branch below instead of a sync.
        var folder = dbContext.Folders.Find(command.FolderId);

        if (folder != null)
        {
            await folderSynchronizer.SynchronizeAsync(folder, context.MaxNumberOfParallelWorkers, gracefulCancellationToken, shutdownCancellationToken).ConfigureAwait(false);
            // The time is stamped only after the folder sync completes without throwing and uses
            // the current UTC time, so a failed or cancelled sync leaves the previous value in
            // place.
            accountSettingsService!.SetValue(CalendarAccountSettingsDefinitions.LastSyncDateTimeUTC, DateTime.UtcNow);
        }
        else
        {
            logger.LogWarn($"{nameof(SyncFolderServerToClientCommandHandler)}: Folder with id {command.FolderId} not found");
        }
    }
}

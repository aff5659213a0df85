/*
 * Pulls the contents of one local contacts folder from Exchange. Execute looks the folder up by
 * the command's id in the contacts database and hands it to a folder content synchronizer created
 * for the context's ExchangeService; afterwards it records the account's last sync time. A folder
 * id with no matching row is logged as a warning and nothing else happens.
 */
using OfficeSuite.Contacts.Storage;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Synchronization;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Framework;
using Folder = OfficeSuite.Contacts.Storage.Entities.Folder;

namespace OfficeSuite.Organizer.Exchange.Contacts.Handlers;

internal class SyncFolderServerToClientCommandHandler : ICommandHandler<SyncFolderServerToClientCommand, ExchangeCommandExecutionContext>
{
    private readonly Func<ExchangeService, IExchangeFolderContentSynchronizer<Folder>> folderContentSynchronizerFactory;

    private readonly IContactsAccountDbContext dbContext;

    private readonly IAccountSettingsService accountSettingsService;

    private readonly ILogger logger;

    public SyncFolderServerToClientCommandHandler(
        Func<ExchangeService, IExchangeFolderContentSynchronizer<Folder>> folderContentSynchronizerFactory,
        IContactsAccountDbContext dbContext,
        IAccountSettingsService accountSettingsService,
        ILogger logger)
    {
        this.folderContentSynchronizerFactory = folderContentSynchronizerFactory;
        this.dbContext = dbContext;
        this.accountSettingsService = accountSettingsService;
        this.logger = logger;
    }

    public async Task Execute(SyncFolderServerToClientCommand command, ExchangeCommandExecutionContext context,
        CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        var exchangeService = context.ExchangeService;
        var folderContentSynchronizer = folderContentSynchronizerFactory.Invoke(exchangeService);

        // Find returns null when no folder has this id; the else branch turns that into a warning
        // instead of an exception.
        var folder = dbContext.Folders.Find(command.FolderId);
        if (folder is not null)
        {
            // The context's MaxNumberOfParallelWorkers is passed to the synchronizer as its worker
            // limit, and both cancellation tokens are forwarded unchanged.
            await folderContentSynchronizer.SynchronizeAsync(folder, context.MaxNumberOfParallelWorkers, gracefulCancellationToken, shutdownCancellationToken);

            // This runs only after the awaited sync finishes without throwing, so a run that
            // throws leaves the previous last sync value in place; the time is recorded in UTC.
            accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.LastSyncDateTimeUTC, DateTime.UtcNow);
        }
        else
        {
            logger.LogWarn($"SyncFolderServerToClientCommandHandler: Folder with id {command.FolderId} not found");
        }
    }
}

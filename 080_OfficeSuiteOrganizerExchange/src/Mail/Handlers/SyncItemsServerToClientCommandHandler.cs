/*
 * Applies a command's lists of new, updated and deleted server item ids to one folder. Execute
 * builds a content synchronizer for the context's ExchangeService and calls its three item-level
 * methods in turn on the command's folder.
 */
using Microsoft.Exchange.WebServices.Data;

using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Mail.Commands;
using OfficeSuite.Organizer.Exchange.Mail.Services;
using OfficeSuite.Organizer.Exchange.Synchronization;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers;

internal class SyncItemsServerToClientCommandHandler(
    Func<ExchangeService, IExchangeFolderContentSynchronizer<OfficeSuite.Mail.Storage.Entities.Folder>> folderContentSynchronizerFactory,
    IMailAccountDbContext mailAccountDbContext
    ) : ICommandHandler<SyncItemsServerToClientCommand, ExchangeCommandExecutionContext>
{
    public async Task Execute(SyncItemsServerToClientCommand command,
        ExchangeCommandExecutionContext context,
        CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        ExchangeService exchangeService = context.ExchangeService;
        // The item-level methods belong to the concrete ExchangeMailFolderContentSynchronizer
        // type, so the factory's result is cast with as to reach them.
        ExchangeMailFolderContentSynchronizer synchronizer = folderContentSynchronizerFactory(exchangeService) as ExchangeMailFolderContentSynchronizer;

        // Each step is awaited before the next one starts, so new items are handled first, then
        // updated items, then deleted ones.
        await synchronizer.SynchronizeNewItemsAsync(command.Folder, command.NewItemIds, gracefulCancellationToken, shutdownCancellationToken);
        await synchronizer.SynchronizeUpdatedItemsAsync(command.Folder, command.UpdatedItemIds, gracefulCancellationToken, shutdownCancellationToken);
        await synchronizer.SynchronizeDeletedItemsAsync(command.Folder, command.DeletedItemIds, gracefulCancellationToken, shutdownCancellationToken);
    }
}

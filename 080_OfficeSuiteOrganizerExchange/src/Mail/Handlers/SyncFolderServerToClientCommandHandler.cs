/*
 * Brings one locally stored mail folder up to date with its server contents and then records when
 * that happened. Execute looks the folder up in the mail account database by the command's id and
 * passes it to a content synchronizer built for the context's ExchangeService. It then moves the
 * folder's previous sync time into the context, stamps the folder and the account setting with the
 * current UTC time, and marks the folder as updated.
 */
using Microsoft.Exchange.WebServices.Data;

using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Synchronization;
using OfficeSuite.Mail.Storage.Data;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers;

/// <summary>
/// Used for exchange synchronization from - SERVER - to - CLIENT
/// </summary>
internal class SyncFolderServerToClientCommandHandler(
    ILogger logger,
    Func<ExchangeService, IExchangeFolderContentSynchronizer<OfficeSuite.Mail.Storage.Entities.Folder>> folderContentSynchronizerFactory,
    IMailAccountDbContext mailAccountDbContext,
    IAccountSettingsService accountSettingsService
    ) : ICommandHandler<SyncFolderServerToClientCommand, ExchangeCommandExecutionContext>
{

    public async Task Execute(SyncFolderServerToClientCommand command,
        ExchangeCommandExecutionContext context,
        CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        ExchangeService exchangeService = context.ExchangeService;
        IExchangeFolderContentSynchronizer<OfficeSuite.Mail.Storage.Entities.Folder> folderContentSynchronizer = folderContentSynchronizerFactory(exchangeService);

        // The command's FolderId is cast to ulong before the lookup, so Find is called with a
        // ulong key.
        OfficeSuite.Mail.Storage.Entities.Folder? f = mailAccountDbContext.Folders.Find((ulong)command.FolderId);
        // An unknown id is logged as a warning and ends the call early, so nothing is synchronized
        // and neither timestamp changes.
        if (f is null)
        {
            logger.LogWarn($"SyncFolderServerToClientCommandHandler: Folder with id {command.FolderId} not found");
            return;
        }

        await folderContentSynchronizer.SynchronizeAsync(f, context.MaxNumberOfParallelWorkers, gracefulCancellationToken, shutdownCancellationToken);

        // The old value is copied into the context before the next line overwrites it.
        context.FolderOldLastSyncDateUtc = f.LastSyncDateUtc;
        f.LastSyncDateUtc = DateTime.UtcNow;
        // Marks the changed folder as modified in mailAccountDbContext.
        mailAccountDbContext.Folders.Update(f);

        accountSettingsService.SetValue(MailAccountSettingsDefinitions.LastSyncDateTimeUTC, DateTime.UtcNow);
    }
}

/*
 * Deletes a cached folder's counterpart on the Exchange server. Execute looks up the cache entry
 * by the operation's FolderId and passes it to DeleteFolder. DeleteFolder binds the server folder
 * by the stored RemoteId and hard-deletes it. Server errors other than ErrorObjectTypeChanged are
 * logged and published as a failed-delete activity instead of thrown. The cache entry itself is
 * not modified by this handler.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Helpers;
using System;
using System.Threading.Tasks;
using System.Threading;
using Task = System.Threading.Tasks.Task;
using Folder = Microsoft.Exchange.WebServices.Data.Folder;
using CacheFolder = OfficeSuite.Mail.Storage.Entities.Folder;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers;

internal class DeleteFolderCommandHandler : DependentCommandHandlerBase<DeleteFolderCommand>
{
    private readonly IMailAccountDbContext accountDbContext;

    public DeleteFolderCommandHandler(ILogger logger,
        IObserver<ActivityInfo> activityObserver,
        IMailAccountDbContext accountDbContext)
        : base(logger, activityObserver)
    {
        this.accountDbContext = accountDbContext;
    }

    public override Task Execute(DeleteFolderCommand command, ExchangeCommandExecutionContext context, 
        CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        // A missing cache entry only produces a warning, so there is no remote id to delete and
        // the command completes without error.
        var cacheFolder = accountDbContext.Folders.Find(command.MailOperation.FolderId);

        if (cacheFolder != null)
        {
            DeleteFolder(cacheFolder, context.ExchangeService, gracefulCancellationToken);
        }
        else
        {
            logger.LogWarn($"DeleteFolderCommand: Cache folder with Id {command.MailOperation?.FolderId} doesn't exist in our cache");
        }

        // Work is synchronous, so any exception not caught in DeleteFolder surfaces directly from
        // Execute.
        return Task.CompletedTask;
    }

    private void DeleteFolder(CacheFolder cacheFolder, ExchangeService exchangeService, 
        CancellationToken gracefulToken)
    {
        // Only the id is requested because deleting and logging need nothing else from the server
        // folder.
        var serverFolder = Folder.Bind(exchangeService, new FolderId(cacheFolder.RemoteId), BasePropertySet.IdOnly, gracefulToken);
        
        if (serverFolder != null) 
        {
            try
            {
                // HardDelete removes the folder permanently instead of moving it to Deleted Items.
                serverFolder.Delete(DeleteMode.HardDelete, gracefulToken);
            }
            catch (ServiceResponseException ex) when (ex.ErrorCode != ServiceError.ErrorObjectTypeChanged)
            {
                logger.LogError($"DeleteFolderCommand: Remote folder with name '{cacheFolder.RemoteName}' failed to delete. Server message: {ex.Message}");
                activityObserver.OnNext(new ActivityInfo(Activity.FolderDeleteOperationFailed, ActivityType.Info, 
                    new string[] { cacheFolder.RemoteName ?? "" }, 
                    ex.Message??"", 
                    null));
            }
            
            logger.LogInfo($"DeleteFolderCommand: Deleted remote folder '{cacheFolder.RemoteName}', UniqueId '{serverFolder.Id.UniqueId}'");
        }
        else
        {
            logger.LogInfo($"DeleteFolderCommand: Server folder '{cacheFolder?.Name}' not found. Delete op aborted");
            // The activity carries the folder's remote name, or an empty string when it is null,
            // so the failure can be shown to whoever observes activities.
            activityObserver.OnNext(new ActivityInfo(Activity.FolderDeleteOperationFailed, ActivityType.Info,
                new string[] { cacheFolder?.RemoteName ?? "" }));
        }
    }
}

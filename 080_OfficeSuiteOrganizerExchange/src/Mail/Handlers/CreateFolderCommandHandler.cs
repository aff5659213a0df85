/*
 * Creates a folder from the local mail cache on the Exchange server and writes the server's
 * identity back into the cache. Execute looks up the cache entry named by the operation's FolderId
 * and passes it to CreateFolder. CreateFolder finds the destination cache folder, binds its server
 * counterpart and saves a new mail-class folder under it. If the server says a folder with that
 * name already exists, the handler searches the parent for it and adopts it; otherwise it deletes
 * the cache entry and rethrows. On success the cache row gets the server id and path, and its
 * create flag is cleared.
 */
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Helpers;
using System;
using System.Linq;
using System.Threading;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;
using Task = System.Threading.Tasks.Task;
using Folder = Microsoft.Exchange.WebServices.Data.Folder;
using CacheFolder = OfficeSuite.Mail.Storage.Entities.Folder;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers;

/// <summary>
/// Handles create commands for folders that exist in the cache but not yet on the server, through
/// the logger and activity observer inherited from the base handler.
/// </summary>
internal class CreateFolderCommandHandler : DependentCommandHandlerBase<CreateFolderCommand>
{
    private readonly IMailAccountDbContext accountDbContext;

    public CreateFolderCommandHandler(ILogger logger,
        IObserver<ActivityInfo> activityObserver, 
        IMailAccountDbContext accountDbContext) 
        : base(logger, activityObserver)
    {
        this.accountDbContext = accountDbContext;
    }

    public override Task Execute(CreateFolderCommand command, ExchangeCommandExecutionContext context, 
        CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        // The entry found here is the folder to be created, not its parent: it is passed to
        // CreateFolder as folderToCreate, and the parent comes from DestinationFolderId.
        var parentFolder = accountDbContext.Folders.Find(command.MailOperation.FolderId);

        if (parentFolder != null)
        {
            CreateFolder(parentFolder, command.MailOperation, context.ExchangeService, gracefulCancellationToken);
        }
        else
        {
            logger.LogWarn($"CreateFolderCommand: Cache folder with Id {command.MailOperation?.FolderId} doesn't exist in our cache");
        }

        // All work runs synchronously before this return, so an exception thrown by CreateFolder
        // escapes Execute directly instead of faulting the returned task.
        return Task.CompletedTask;
    }

    private bool CreateFolder(CacheFolder folderToCreate, MailOperation mailOperation, 
        ExchangeService exchangeService, CancellationToken gracefulToken)
    {
        // Precondition: the operation must carry a destination id, because reading Value on a null
        // nullable throws InvalidOperationException.
        var destinationFolder = accountDbContext.Folders.Find(mailOperation.DestinationFolderId!.Value);
        bool bSuccess = false;
        if (destinationFolder != null)
        {
            // Binding loads the parent's mail folder properties and yields the server Id that both
            // Save and the name search below use.
            var remoteParentFolder = Folder.Bind(
                exchangeService,
                new FolderId(destinationFolder.RemoteId),
                ExchangeHelper.MailFolderPropertySet,
                gracefulToken);
            
            if (remoteParentFolder != null)
            {
                Folder remoteFolder = new Folder(exchangeService);
                
                ServiceResponseException serviceResponseException = null;
            
                try
                {
                    remoteFolder.DisplayName = folderToCreate.Name;
                    remoteFolder.FolderClass = ExchangeHelper.MailFolderClassName;
                    // bSuccess becomes true only if Save returns; any server error other than
                    // ErrorFolderExists propagates out of the handler uncaught.
                    remoteFolder.Save(remoteParentFolder.Id, gracefulToken);
                    bSuccess = true;
                }
                catch (ServiceResponseException ex) when(ex.ErrorCode == ServiceError.ErrorFolderExists)
                {
                    // Keeping the exception lets the recovery code below rethrow it or report its
                    // message if it cannot adopt an existing folder.
                    serviceResponseException = ex;
                    logger.LogInfo($"CreateFolder: Failed creating folder: {ex.Message}");
                }

                if (serviceResponseException != null)
                {
                    // A shallow view searches only the parent's direct children and returns at
                    // most ten; only the first folder whose display name matches is used.
                    var view = new FolderView(10);
                    view.PropertySet = ExchangeHelper.MailFolderPropertySet;
                    view.Traversal = FolderTraversal.Shallow;
                    SearchFilter filter = new SearchFilter.IsEqualTo(FolderSchema.DisplayName, folderToCreate.Name);
                    var createdFolder = exchangeService.FindFolders(remoteParentFolder.Id, filter, view, gracefulToken).FirstOrDefault();

                    if (createdFolder != null)
                    {
                        // If a cache row already points at the found server id, that server folder
                        // is already mirrored, so the new cache entry would be a duplicate.
                        bool bFolderIsInDatabase = accountDbContext.Folders.Find(FolderColumn.RemoteId, createdFolder.Id.UniqueId).FirstOrDefault() != null;

                        if (!bFolderIsInDatabase)
                        {
                            // Adopting the existing server folder lets the cache entry link to it
                            // as though this handler had created it.
                            remoteFolder = createdFolder;
                        }
                        else
                        {
                            remoteFolder = null;
                            // The duplicate cache entry is removed, and remoteFolder stays null so
                            // the original exception is rethrown below.
                            accountDbContext.Folders.Delete(folderToCreate);
                            logger.LogInfo(
                                $"CreateFolder: User attempted to create a folder '{folderToCreate.Name}' that already exists in the database");
                        }
                    }
                    else
                    {
                        remoteFolder = null;
                        // The server reported a clash but no folder with that name is visible
                        // under the parent, so the pending cache entry is removed and the failure
                        // is reported.
                        accountDbContext.Folders.Delete(folderToCreate);
                        logger.LogInfo(
                            $"CreateFolder: Could not find folder with name: '{destinationFolder?.RemoteName}\\{folderToCreate.Name}' on the server.");
                        activityObserver.OnNext(new ActivityInfo(
                            Activity.FolderCreateOperationFailed,
                            ActivityType.Info,
                            destinationFolder?.RemoteName + "\\" + folderToCreate.Name));
                    }

                    if (remoteFolder != null)
                    {
                        // Treating the adopted folder as a success routes it through the same
                        // cache update as a freshly saved folder.
                        bSuccess = true;
                        logger.LogInfo($"CreateFolder: Remote folder already exists on server: '{remoteFolder?.GetRemotePath()}'");
                        activityObserver.OnNext(new ActivityInfo(
                            Activity.RemoteFolderAlreadyExists, 
                            ActivityType.Info, 
                            remoteFolder?.GetRemotePath() ?? ""));
                    }
                    else
                    {
                        logger.LogInfo($"CreateFolder: The attempt to create a new folder failed with message: {serviceResponseException?.Message}");
                        activityObserver.OnNext(new ActivityInfo(Activity.FolderCreateOperationFailed, ActivityType.Info, 
                            new string[] { folderToCreate?.Name ?? "" }, 
                            serviceResponseException?.Message ?? "", 
                            null));
                        // The cache entry has already been deleted on both branches that reach
                        // here, so the caller sees the original ErrorFolderExists exception.
                        throw serviceResponseException;
                    }
                }
                
                if (bSuccess)
                {
                    // get folder properties & update in cache
                    remoteFolder.Load(ExchangeHelper.MailFolderPropertySet, gracefulToken);
                    // The Load call above refreshes the folder's properties, so the server's
                    // unique id and full path are copied into the cache row from current data.
                    folderToCreate.RemoteId = remoteFolder.Id.UniqueId;
                    folderToCreate.RemoteName = remoteFolder.GetRemotePath();
                    // Clearing FolderForCreate marks the cache entry as synced with the server.
                    folderToCreate.ClearFolderFlags(FolderFlags.FolderForCreate);
                    // The update persists the new RemoteId, RemoteName and cleared flag; without
                    // it the folder would be created again on the next run.
                    accountDbContext.Folders.Update(new[] { folderToCreate });
                    logger.LogInfo($"CreateFolder: New remote folder created: '{folderToCreate?.RemoteName}'");
                }
            }
            else
            {
                // Aborting here returns false and leaves the cache entry untouched, with no
                // exception thrown.
                logger.LogWarn($"CreateFolder: remote folder not found for cache folder name = {folderToCreate?.Name}, id = {folderToCreate?.Id}. CreateFolder operation aborted");
            }
        }
        else
        {
            // Likewise nothing is created and the cache is unchanged when the destination is
            // missing from the cache.
            logger.LogWarn($"CreateFolder: parent folder not found for cache folder name = {folderToCreate?.Name}, id = {folderToCreate?.Id} with parent folder id = {mailOperation.DestinationFolderId}. CreateFolder operation aborted");
        }
        return bSuccess;
    }
}

/*
 * Applies a queued folder rename or move from the local mail cache to an Exchange server through
 * EWS. Execute looks up the cached folder by the operation's FolderId, and RenameMove binds the
 * remote folder and either renames it or moves it under the destination's remote parent. After a
 * change it reloads the remote folder and refreshes the cached RemoteName from the server path.
 * Failures the spooler does not handle are logged, sent to telemetry and reported to the activity
 * observer, and the cached folder is reverted to its old name and parent.
 */
using Microsoft.Exchange.WebServices.Data;
using QuareFen.Telemetry;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;
using Task = System.Threading.Tasks.Task;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers;

/// <summary>
/// Handles one RenameOrMoveFolderCommand, reading the folder id, new name, old name, old parent and
/// destination parent from its MailOperation.
/// </summary>
internal class RenameOrMoveFolderCommandHandler : DependentCommandHandlerBase<RenameOrMoveFolderCommand>
{
    /// <summary>
    /// Cache context used to find the folder and its destination parent and to stage the updated or
    /// reverted folder row.
    /// </summary>
    private readonly IMailAccountDbContext accountDbContext;
    private readonly ITelemetry telemetry;

    public RenameOrMoveFolderCommandHandler(ILogger logger, IObserver<ActivityInfo> activityObserver,
        IMailAccountDbContext accountDbContext, ITelemetry telemetry) : base(logger, activityObserver)
    {
        this.accountDbContext = accountDbContext;
        this.telemetry = telemetry;
    }

    public override Task Execute(RenameOrMoveFolderCommand command,
        ExchangeCommandExecutionContext context, CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        // Lookup by key; a missing cache folder only logs a warning, so the operation ends without
        // any server call.
        var cacheFolder = this.accountDbContext.Folders.Find(command.MailOperation.FolderId);

        if (cacheFolder != null)
        {
            this.RenameMove(cacheFolder, command.MailOperation, context.ExchangeService,
                gracefulCancellationToken);
        }
        else
        {
            this.logger.LogWarn($"RenameOrMoveFolderCommand: Cache folder with Id {command.MailOperation?.FolderId} doesn't exist in our cache");
        }

        // All EWS calls below block, so the returned task is already complete, and exceptions
        // rethrown by RenameMove leave Execute directly rather than through the task.
        return Task.CompletedTask;
    }

    private void RenameMove(
        OfficeSuite.Mail.Storage.Entities.Folder cacheFolder,
        OfficeSuite.Mail.Storage.Entities.MailOperation mailOperation,
        ExchangeService exchangeService, CancellationToken gracefulToken = default)
    {
        // Equal destination and old parent means the folder keeps its parent, so the first branch
        // only changes DisplayName; for example, destination 7 with old parent 7 renames, while 9
        // with old parent 7 moves.
        var isMove = mailOperation.DestinationFolderId == mailOperation.OldParentId;
        var wasUpdated = false;
        try
        {
            // Binds the remote folder by the cached RemoteId with the mail property set, and the
            // token lets graceful cancellation stop the request.
            var remoteFolder = Folder.Bind(exchangeService, new FolderId(cacheFolder.RemoteId),
                ExchangeHelper.MailFolderPropertySet, gracefulToken);
            if (remoteFolder != null)
            {
                this.logger.LogInfo($"RenameOrMoveFolderCommand: remoteFolder for cache folder '{cacheFolder.RemoteName}' found.");
                if (isMove)
                {
                    // Just renaming.
                    remoteFolder.DisplayName = mailOperation.Name;
                    // Update sends the new name, and Load re-reads properties so that
                    // GetRemotePath reflects what the server now holds.
                    remoteFolder.Update(gracefulToken);
                    remoteFolder.Load(ExchangeHelper.MailFolderPropertySet, gracefulToken);
                    wasUpdated = true;
                    cacheFolder.RemoteName = remoteFolder.GetRemotePath();

                }
                else
                {
                    // The destination parent must be in the cache to supply its RemoteId;
                    // otherwise the move is skipped with a warning and wasUpdated stays false.
                    var cahceDestinationParentFolder =
                        this.accountDbContext.Folders.Find(mailOperation.DestinationFolderId.Value);
                    if (cahceDestinationParentFolder != null)
                    {
                        var remoteParentFolder = Folder.Bind(exchangeService,
                            new FolderId(cahceDestinationParentFolder.RemoteId),
                            ExchangeHelper.MailFolderPropertySet,
                            gracefulToken);
                        if (remoteParentFolder != null)
                        {
                            // When the server name differs from the cached name, the rename is
                            // sent before Move so that both changes reach the server.
                            if (remoteFolder.DisplayName != cacheFolder.Name)
                            {
                                //first rename then move
                                remoteFolder.DisplayName = cacheFolder.Name;
                                remoteFolder.Update(gracefulToken);
                            }
                            
                            // Load after Move refreshes the properties, so the path computed below
                            // is the new location.
                            remoteFolder.Move(remoteParentFolder.Id, gracefulToken);
                            remoteFolder.Load(ExchangeHelper.MailFolderPropertySet, gracefulToken);

                            wasUpdated = true;
                        }
                        else
                        {
                            this.logger.LogWarn($"RenameOrMoveFolderCommand: Remote parent folder for cache folder '{cacheFolder.RemoteName}' not found, move operation skipped.");
                        }
                    }
                    else
                    {
                        logger.LogWarn($"RenameOrMoveFolderCommand: Cache parent folder for cache folder '{cacheFolder.RemoteName}' not found, move operation skipped.");
                    }
                }

                // Only a completed rename or move rewrites RemoteName and stages the cache update;
                // the skipped paths leave the cache row untouched.
                if (wasUpdated)
                {
                    cacheFolder.RemoteName = remoteFolder.GetRemotePath();
                    accountDbContext.Folders.Update(cacheFolder);
                }
            }
            else
            {
                this.logger.LogWarn($"RenameOrMoveFolderCommand: Remote folder for cache folder '{cacheFolder.RemoteName}' not found, rename/move operation skipped.");
            }
        }
        catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
        {
            // Exceptions the spooler recognizes propagate unchanged and skip the logging and
            // rollback below.
            throw;
        }
        catch (Exception ex)
        {
            // A ServiceResponseException gets its specialised logging and telemetry tagged with
            // this method's name; any other exception is logged and sent generically.
            if (ex is ServiceResponseException serviceResponseException)
            {
                this.logger.LogServiceResponseException(serviceResponseException);
                telemetry.SendServiceResponseException(serviceResponseException, nameof(RenameMove));
            }
            else
            {
                this.logger.LogError(ex);
                telemetry.SendException(ex);
            }

            var destinationRemoteFolder =
                this.accountDbContext.Folders.Find(mailOperation.DestinationFolderId.Value);
            // Equal destination and old parent reports the failure as a rename, otherwise as a
            // move; both pass the folder and destination remote names, using an empty string for
            // either one that is missing.
            if (isMove)
            {
                activityObserver.OnNext(new ActivityInfo(Activity.FolderRenameOperationFailed, ActivityType.Error,
                    [cacheFolder?.RemoteName ?? "", destinationRemoteFolder?.RemoteName ?? ""],
                    ex.Message ?? ""));
            }
            else
            {
                activityObserver.OnNext(new ActivityInfo(Activity.FolderMoveOperationFailed, ActivityType.Error,
                    [cacheFolder?.RemoteName ?? "", destinationRemoteFolder?.RemoteName ?? ""],
                    ex.Message ?? ""));
            }

            if (cacheFolder != null)
            {
                // Reverts the cache so it matches the unchanged server folder: the name goes back
                // to OldName only in the rename case, and the parent always returns to
                // OldParentId.
                cacheFolder.Name = isMove ? mailOperation.OldName : cacheFolder.Name;
                cacheFolder.ParentFolderId = mailOperation.OldParentId.Value;
                this.accountDbContext.Folders.Update(cacheFolder);
            }
        }
    }
}

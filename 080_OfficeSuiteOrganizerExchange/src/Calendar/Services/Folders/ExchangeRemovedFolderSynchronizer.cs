/*
 * Hard-deletes on the Exchange server the folder that a cache row points to through its RemoteId.
 * Synchronize loads the row by id and passes it to DeleteFolder. DeleteFolder binds the server
 * folder with only its id, deletes it, and logs and reports delete failures instead of throwing
 * them. The cache row itself is not removed here.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Telemetry;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Storage.Entities;
using Folder = OfficeSuite.Calendar.Storage.Entities.Folder;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Folders;

internal class ExchangeRemovedFolderSynchronizer(
    ICalendarAccountDbContext dbContext,
    ILogger logger,
    ExchangeService serviceClient,
    ITelemetry telemetry) :
    IRemovedFolderSynchronizer
{
    /// <summary>
    /// Returns a completed task after the synchronous work; a missing cache row only logs a
    /// warning.
    /// </summary>
    public System.Threading.Tasks.Task Synchronize(ulong folderId, CancellationToken cancellationToken)
    {
        var folder = dbContext.Folders.Find(folderId);
        if (folder is not null)
            DeleteFolder(folder, serviceClient, cancellationToken);
        else
            logger.LogWarn(
                $"DeleteFolderCommand: Cache folder with Id {folderId} doesn't exist in our cache");

        return System.Threading.Tasks.Task.CompletedTask;
    }

    private void DeleteFolder(Folder cacheFolder, ExchangeService exchangeService,
        CancellationToken gracefulToken)
    {
        // Bind sits outside the try, so a failure to bind, such as an unknown id, propagates to
        // the caller instead of being logged here.
        var folder = Microsoft.Exchange.WebServices.Data.Folder.Bind(exchangeService, new FolderId(cacheFolder.RemoteId),
            PropertySet.IdOnly, gracefulToken);

        if (folder is not null)
        {
            try
            {
                // HardDelete removes the folder permanently rather than moving it to Deleted
                // Items.
                folder.Delete(DeleteMode.HardDelete, gracefulToken);
            }
            catch (Exception ex) when (ex.IsSpoolerHandledException())
            {
                throw;
            }
            catch (ServiceResponseException sException)
            {
                logger.LogError(
                    $"DeleteFolderCommand: Remote folder with name '{cacheFolder.RemoteId}' failed to delete. Exception:");
                logger.LogServiceResponseException(sException);
                telemetry.SendServiceResponseException(sException, nameof(DeleteFolder));
                // Each catch returns, so the success log below is skipped and the failure is not
                // reported to the caller.
                return;
            }
            catch (Exception ex)
            {
                logger.LogError(
                    $"DeleteFolderCommand: Remote folder with name '{cacheFolder.RemoteId}' failed to delete. Exception:",
                    exception: ex);
                telemetry.SendException(ex);
                return;
            }

            // This runs only after a successful delete, since the catches above return.
            logger.LogInfo(
                $"DeleteFolderCommand: Deleted remote folder '{cacheFolder.Name}', UniqueId '{folder.Id.UniqueId}'");
        }
        else
        {
            logger.LogInfo(
                $"DeleteFolderCommand: Server folder '{cacheFolder?.Name}' not found. Delete op aborted");
        }
    }
}

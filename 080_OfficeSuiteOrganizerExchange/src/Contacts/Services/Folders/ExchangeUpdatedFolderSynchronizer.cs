/*
 * Pushes a renamed contacts folder from the local cache to Exchange. Synchronize looks the folder
 * up by id in the account database. If the folder is found, UpdateFolder binds the server folder
 * by RemoteId, sets its DisplayName to the cached name and saves it. Exceptions accepted by
 * ServiceExceptionHelper.IsSpoolerHandledException propagate. Any other failure is logged and
 * reported to telemetry, and the cached folder is then marked Synced and saved, even though the
 * server name was not changed.
 */
using Microsoft.Exchange.WebServices.Data;
using QuareFen.Telemetry;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;
using OfficeSuite.Storage.Enums;
using System;
using System.Threading;
using System.Threading.Tasks;
using Folder = OfficeSuite.Contacts.Storage.Entities.Folder;

namespace OfficeSuite.Organizer.Exchange.Contacts.Services.Folders;

internal class ExchangeUpdatedFolderSynchronizer : IUpdatedFolderSynchronizer
{
    private readonly IContactsAccountDbContext dbContext;
    private readonly ILogger logger;
    private readonly ExchangeService exchangeService;
    private readonly ITelemetry telemetry;

    public ExchangeUpdatedFolderSynchronizer(
        IContactsAccountDbContext dbContext,
        ILogger logger,
        ExchangeService exchangeService,
        ITelemetry telemetry)
    {
        this.dbContext = dbContext;
        this.logger = logger;
        this.exchangeService = exchangeService;
        this.telemetry = telemetry;
    }

    public Task Synchronize(ulong folderId, CancellationToken cancellationToken)
    {
        // Find returns null for an unknown id. That case is only logged as a warning, and the
        // method completes without error.
        var cacheFolder = dbContext.Folders.Find(folderId);

        if (cacheFolder != null)
        {
            UpdateFolder(cacheFolder, exchangeService, cancellationToken);
        }
        else
        {
            logger.LogWarn($"UpdateFolderCommand: Cache folder with Id {folderId} doesn't exist in our cache");
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Only the display name is pushed. A successful rename leaves the cached folder's SyncStatus
    /// untouched in this method.
    /// </summary>
    private void UpdateFolder(Folder cacheFolder, ExchangeService exchangeService, CancellationToken gracefulToken = default)
    {
        try
        {
            var remoteFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(exchangeService, new FolderId(cacheFolder.RemoteId), ExchangeHelper.ContactsFolderPropertySet, gracefulToken);

            if (remoteFolder != null)
            {
                logger.LogInfo($"UpdateFolderCommand: remoteFolder for cache folder '{cacheFolder.Name}' found.");
                // DisplayName is the only property changed, so Update sends just the rename.
                remoteFolder.DisplayName = cacheFolder.Name;
                remoteFolder.Update(gracefulToken);
                // Reloads the folder's properties from the server after the update.
                remoteFolder.Load(ExchangeHelper.ContactsFolderPropertySet, gracefulToken);
            }
            else
            {
                logger.LogWarn($"UpdateFolderCommand: Remote folder for cache folder '{cacheFolder.Name}' not found, rename/move operation skipped.");
            }
        }
        catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
        {
            throw;
        }
        catch (ServiceResponseException serviceEx)
        {
            logger.LogError("UpdateFolderCommand: The server refused to execute RENAME operation. Exception:");
            logger.LogServiceResponseException(serviceEx);
            telemetry.SendServiceResponseException(serviceEx, "UpdateFolder");

            // On a refused rename the folder is still marked Synced and persisted, so the cache
            // keeps its local name while the server keeps the old one.
            cacheFolder.SyncStatus = SyncStatus.Synced;
            dbContext.Folders.Update(new[] { cacheFolder });
        }
        catch (Exception ex)
        {
            logger.LogError($"UpdateFolderCommand: The server refused to execute RENAME operation. Exception: {ex.Message}", ex);
            telemetry.SendException(ex);

            // Handles any other failure the same way: it is logged, reported to telemetry, and the
            // folder is marked Synced and saved.
            cacheFolder.SyncStatus = SyncStatus.Synced;
            dbContext.Folders.Update(new[] { cacheFolder });
        }
    }
}

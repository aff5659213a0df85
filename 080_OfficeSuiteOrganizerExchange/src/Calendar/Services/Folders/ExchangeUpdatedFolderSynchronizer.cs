/*
 * Looks up a locally cached calendar folder by id and, if found, writes its current name to the
 * matching Exchange folder. Synchronize does all work synchronously and returns a completed task;
 * a missing cache row only logs a warning. UpdateFolder binds the remote folder, sets DisplayName,
 * sends the update and reloads the folder, then clears the Modified flag and hands the cached
 * folder to the db context. Both catch paths mark the cached folder ErrorSyncing instead and leave
 * the Modified flag set.
 */
using QuareFen.Telemetry;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Calendar.Storage.Persistance;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using ILogger = OfficeSuite.Framework.ILogger;
using Task = System.Threading.Tasks.Task;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Folders;

/// <summary>
/// Pushes a local folder rename to the server. Failures never propagate except spooler-handled
/// ones; they are recorded as ErrorSyncing on the local folder instead.
/// </summary>
internal class ExchangeUpdatedFolderSynchronizer : IUpdatedFolderSynchronizer
{
    private readonly ICalendarAccountDbContext dbContext;
    private readonly ILogger logger;
    private readonly ExchangeService exchangeService;
    private readonly ITelemetry telemetry;

    public ExchangeUpdatedFolderSynchronizer(
        ICalendarAccountDbContext dbContext,
        ILogger logger,
        ExchangeService exchangeService,
        ITelemetry telemetry)
    {
        this.dbContext = dbContext;
        this.logger = logger;
        this.exchangeService = exchangeService;
        this.telemetry = telemetry;
    }

    /// <summary>
    /// folderId is the local cache key, not the Exchange id; the remote id is read from the cached
    /// row.
    /// </summary>
    public Task Synchronize(ulong folderId, CancellationToken cancellationToken)
    {
        var cacheFolder = this.dbContext.Folders.Find(folderId);

        if (cacheFolder != null)
        {
            this.UpdateFolder(cacheFolder, this.exchangeService, cancellationToken);
        }
        else
        {
            // Nothing is sent to the server and no sync status changes when the row is missing.
            this.logger.LogWarn($"UpdateFolderCommand: Cache folder with Id {folderId} doesn't exist in our cache");
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// gracefulToken defaults to none, but Synchronize always passes its own caller's token
    /// through.
    /// </summary>
    private void UpdateFolder(
        OfficeSuite.Calendar.Storage.Entities.Folder cacheFolder,
        ExchangeService exchangeService,
        CancellationToken gracefulToken = default)
    {
        try
        {
            // Bind fetches the folder by its stored remote id. A folder that no longer exists on
            // the server surfaces as a ServiceResponseException, which sets ErrorSyncing below.
            var remoteFolder = Folder.Bind(
                exchangeService,
                new FolderId(cacheFolder.RemoteId),
                ExchangeHelper.CalendarFolderPropertySet,
                gracefulToken);

            if (remoteFolder != null)
            {
                this.logger.LogInfo($"UpdateFolderCommand: remoteFolder for cache folder '{cacheFolder.Name}' found.");

                // Only DisplayName is assigned on the bound folder before Update, so the server
                // receives the cached name.
                remoteFolder.DisplayName = cacheFolder.Name;
                remoteFolder.Update(gracefulToken);
                // If Update succeeds but this Load throws, the catches below still mark the folder
                // ErrorSyncing and Modified stays set, even though the rename was already sent.
                remoteFolder.Load(ExchangeHelper.CalendarFolderPropertySet, gracefulToken);

                // The rename reached the server, so the Modified flag that queued it is cleared.
                cacheFolder.ClearFolderFlags(Organizer.Common.Enums.FolderFlags.Modified);

                // The changed entity, with its cleared flag, is handed to the db context here; the
                // catches below pass it as an array instead.
                this.dbContext.Folders.Update(cacheFolder);
            }
            else
            {
                this.logger.LogWarn($"UpdateFolderCommand: Remote folder for cache folder '{cacheFolder.Name}' not found, rename/move operation skipped.");
            }
        }
        catch (System.Exception exception) when (exception.IsSpoolerHandledException())
        {
            throw;
        }
        catch (ServiceResponseException serviceResponseException)
        {
            // The failure is logged, not rethrown; Synchronize still completes normally and the
            // outcome is visible only through SyncStatus.
            this.logger.LogInfo("UpdateFolderCommand: The server refused to execute RENAME operation. Exception:");
            this.logger.LogServiceResponseException(serviceResponseException);

            this.telemetry.SendServiceResponseException(serviceResponseException, nameof(UpdateFolder));

            // ErrorSyncing is recorded while the Modified flag is left untouched, so the folder
            // still carries the flag that queued the rename.
            cacheFolder.SyncStatus = OfficeSuite.Storage.Enums.SyncStatus.ErrorSyncing;
            this.dbContext.Folders.Update(new[] { cacheFolder });
        }
        catch (System.Exception exception)
        {
            this.logger.LogError($"UpdateFolderCommand: The server refused to execute RENAME operation. Exception: {exception.Message}", exception);
            this.telemetry.SendException(exception, false);

            cacheFolder.SyncStatus = OfficeSuite.Storage.Enums.SyncStatus.ErrorSyncing;
            this.dbContext.Folders.Update(new[] { cacheFolder });
        }
    }
}

/*
 * Wraps the shared dataset synchronization with CalDAV-specific error handling. Synchronize runs
 * the base DatasetSynchronizer and, on a forbidden response, probes the server with the connection
 * tester. If the probe succeeds, the local event is deleted without sending mail and its folder is
 * flagged for server-to-client sync, so a later folder pass can reload it. If the probe is
 * forbidden too, the original exception is rethrown. Cancellation and interrupted connections
 * propagate, while other failures are logged and swallowed, so the call then completes normally.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ServerToClient;
using OfficeSuite.Calendar.Core.Sync.Services.Events;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Framework;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Storage.Enums;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Events;

internal class CalDavDatasetSynchronizer : DatasetSynchronizer
{
    private readonly ICalendarAccountDbContext dbContext;
    private readonly IServerDatasetService datasetService;
    private readonly IDatasetProvider datasetProvider;
    private readonly IStatelessConnectionTester connectionTester;

    public CalDavDatasetSynchronizer(
        ICalendarAccountDbContext dbContext,
        ILogger logger,
        IServerDatasetService datasetService,
        IDatasetProvider datasetProvider,
        IStatelessConnectionTester connectionTester,
        INewDatasetSynchronizer newDatasetSynchronizer,
        IUpdatedDatasetSynchronizer updatedDatasetSynchronizer,
        IRemovedDatasetSynchronizer removedDatasetSynchronizer) : base(logger, newDatasetSynchronizer, updatedDatasetSynchronizer, removedDatasetSynchronizer)
    {
        this.dbContext = dbContext;
        this.datasetService = datasetService;
        this.datasetProvider = datasetProvider;
        this.connectionTester = connectionTester;
    }

    /// <summary>Synchronizes this instance.</summary>
    /// <param name="remoteId">The remote identifier.</param>
    /// <param name="componentId">The event identifier.</param>
    /// <param name="folderId">The folder identifier.</param>
    /// <param name="syncFlag">The sync flag.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public override async Task Synchronize(string remoteId, string componentId, ulong folderId, SyncFlag syncFlag, CancellationToken cancellationToken, CancellationToken shutdownToken)
    {
        try
        {
            await base.Synchronize(remoteId, componentId, folderId, syncFlag, cancellationToken, shutdownToken);
        }
        catch (OfficeSuite.Protocols.Http.Exceptions.RequestForbiddenException authException)
        {
            // A forbidden reply may mean the server refuses this one event rather than the account
            // itself. The connection probe below tells these two cases apart.
            this.logger.LogInfo($"{nameof(CalDavDatasetSynchronizer)}: RequestForbiddenException caught for event {componentId} with Remote ID {remoteId}. FolderId: {folderId} \n. With SyncFlag: {syncFlag}. Testing if the server does not allow the event.");
            try
            {
                // If the probe connects, the refusal is blamed on the event rather than on the
                // account's access.
                await connectionTester.ConnectAsync(cancellationToken);
                this.logger.LogInfo($"{nameof(CalDavDatasetSynchronizer)}: Server connection is OK. Event {componentId} with Remote ID {remoteId}. FolderId: {folderId} will be deleted and its folder will be marked for resynchronization.");
                // If no local dataset matches this component id in this folder, nothing is deleted
                // and no folder is marked.
                if (this.datasetProvider.TryGetByComponentIdAndFolder(componentId, folderId, out var dataset))
                {
                    RemoveDataset(dataset);
                    MarkDatasetFolderForSynchronization(dataset.FolderId);
                }
            }
            catch (RequestForbiddenException)
            {
                this.logger.LogInfo($"{nameof(CalDavDatasetSynchronizer)} failed to authenticate. Rethrowing {nameof(RequestForbiddenException)} to spooler during synchronization of Event {componentId} with Remote ID {remoteId}. FolderId: {folderId}.");
                // This rethrows the first forbidden exception from the base synchronization, not
                // the probe's exception, and keeps its original stack trace. The caller therefore
                // sees the original failure.
                ExceptionDispatchInfo.Capture(authException).Throw();
            }
            catch(Exception ex) when (ex is not OperationCanceledException and not ConnectionInterruptedException)
            {
                this.logger.LogError($"{nameof(CalDavDatasetSynchronizer)} failed with {nameof(RequestForbiddenException)}, however fault recovery failed too for event {componentId} with syncFlag {syncFlag} with the following exception:", ex);
            }
        }
        catch (OperationCanceledException)
        {
            // Rethrown unchanged so that cancellation reaches the caller instead of being logged
            // below as an ordinary failure.
            throw;
        }
        catch (ConnectionInterruptedException)
        {
            // Interrupted connections are rethrown for the same reason, so the caller can react to
            // them rather than find only a log entry.
            throw;
        }
        catch (Exception ex)
        {
            // Every other exception ends here. The caller learns nothing of the failure beyond
            // this log entry.
            this.logger.LogError($"{nameof(CalDavDatasetSynchronizer)}: Failed to synchronize event {componentId} with Remote ID {remoteId}. FolderId: {folderId} with the following exception:", ex);
        }
    }

    /// <summary>
    /// Deletes through the server dataset service with no email sent and RaiseEvent set to true.
    /// </summary>
    private void RemoveDataset(EventDataset dataset)
    {
        var deleteOptions = new DeleteOptions()
        {
            SendEmailOptions = SendEmailOptions.DontSend,
            RaiseEvent = true
        };
        datasetService.Delete(dataset, deleteOptions);
    }

    private void MarkDatasetFolderForSynchronization(ulong folderId)
    {
        // Find looks the folder up by key. A folder that no longer exists is skipped without
        // error.
        var folder = dbContext.Folders.Find(folderId);

        if (folder is not null)
        {
            // Only the sync status changes here. The folder is then passed to Update as a
            // one-element collection.
            folder.SyncStatus = SyncStatus.SyncServerToClient;
            dbContext.Folders.Update([folder]);
        }
    }
}

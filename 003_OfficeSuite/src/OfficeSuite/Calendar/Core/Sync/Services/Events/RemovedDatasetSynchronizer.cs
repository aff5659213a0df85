/*
 * Sends the deletion of a local event dataset to the server and then deletes it through the server
 * dataset service. Synchronize finds the dataset by component ID and folder and sends a Delete
 * with the Abort fault strategy. Only on success does it call Delete with emails suppressed and
 * RaiseEvent set, and then, if the dataset has the UpdatedInbox flag, publish a cancellation. For
 * a dataset without a root, that cancellation is narrowed to events whose RemoteId matches a
 * ResourceAddress returned by the push.
 */
#nullable enable

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ServerToClient;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Sync.Enums;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events;

/// <summary>
/// Handles removed datasets that need synchronization.
/// </summary>
internal class RemovedDatasetSynchronizer : IRemovedDatasetSynchronizer
{
    private readonly ILogger logger;
    private readonly IObserver<CancelInvitationEventArgs> cancelInvitationObserver;
    private readonly IServerDatasetService datasetService;
    private readonly IDatasetProvider datasetProvider;
    private readonly IDatasetToServerSynchronizer toServerSynchronizer;

    /// <summary>
    /// Initializes a new instance of the <see cref="RemovedDatasetSynchronizer"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="cancelInvitationObserver">The cancel invitation observer.</param>
    /// <param name="serverDatasetService">The dataset service.</param>
    /// <param name="datasetProvider">The dataset provider.</param>
    /// <param name="toServerSynchronizer">The client to server synchronizer.</param>
    public RemovedDatasetSynchronizer(
        ILogger logger,
        IObserver<CancelInvitationEventArgs> cancelInvitationObserver,
        IServerDatasetService serverDatasetService,
        IDatasetProvider datasetProvider,
        IDatasetToServerSynchronizer toServerSynchronizer)
    {
        this.logger = logger;
        this.cancelInvitationObserver = cancelInvitationObserver;
        this.datasetService = serverDatasetService;
        this.datasetProvider = datasetProvider;
        this.toServerSynchronizer = toServerSynchronizer;
    }

    /// <inheritdoc/>
    public async Task Synchronize(string componentId, ulong folderId, CancellationToken cancellationToken)
    {
        // An empty string is rejected the same way as null, and both raise ArgumentNullException.
        if (string.IsNullOrEmpty(componentId))
        {
            throw new ArgumentNullException(nameof(componentId));
        }

        // A dataset already gone from the database is logged as an error and ends the call without
        // throwing.
        if (!datasetProvider.TryGetByComponentIdAndFolder(componentId, folderId, out var removedDataset))
        {
            logger.LogError($"{nameof(RemovedDatasetSynchronizer)}: Can't delete event {componentId} because it no longer exists in the database.");
            return;
        }

        logger.LogInfo($"{nameof(RemovedDatasetSynchronizer)}: Executed for dataset {removedDataset.FirstOrDefault()?.Summary} with component ID {removedDataset?.ComponentIdentifier} and folder {removedDataset?.FolderId}");

        // The whole dataset is sent, with no filtering of events flagged Removed as in the
        // creation path.
        var syncToServerResult = await toServerSynchronizer.Synchronize(
                                     removedDataset,
                                     SyncToServerFaultStrategy.Abort,
                                     SyncToServerOperationType.Delete,
                                     cancellationToken);

        // It starts as the full dataset and stays that way when the dataset has a root.
        var deletedDataset = removedDataset;
        if (syncToServerResult.OperationResult == SyncOperationState.Success)
        {
            // Both branches pass the whole removedDataset to Delete and differ only in which
            // events go into the cancellation.
            if (removedDataset.HasRoot)
            {
                datasetService.Delete(removedDataset, new DeleteOptions { SendEmailOptions = SendEmailOptions.DontSend, RaiseEvent = true });
            }
            else
            {
                // For example, if the dataset holds events with remote IDs A, B and C and the
                // returned metadata lists A and C, deletedDataset keeps two events.
                var remoteIds = syncToServerResult.EventMetadatas.Values.Select(x => x.ResourceAddress).ToList();
                deletedDataset = new EventDataset(removedDataset.Where(x => remoteIds.Contains(x.RemoteId)).ToList());
                // The local delete still receives every event, not just the narrowed set.
                datasetService.Delete(removedDataset, new DeleteOptions { SendEmailOptions = SendEmailOptions.DontSend, RaiseEvent = true });
            }

            // The flag is read from the full removedDataset, while the cancellation carries
            // deletedDataset.
            if (removedDataset.HasSyncFlag(SyncFlag.UpdatedInbox))
            {
                cancelInvitationObserver.OnNext(new CancelInvitationEventArgs { Dataset = deletedDataset });
            }
        }

        // Logged after both a successful and a failed push, since a failure only skips the delete
        // and the cancellation.
        logger.LogInfo($"{nameof(RemovedDatasetSynchronizer)}: Completed synchronization for dataset {removedDataset.FirstOrDefault()?.Summary} with component ID {removedDataset?.ComponentIdentifier} and folder {removedDataset?.FolderId}");
    }
}

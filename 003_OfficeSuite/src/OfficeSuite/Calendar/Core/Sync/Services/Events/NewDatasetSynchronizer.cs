/*
 * Creates a newly added local event dataset on the server and then refreshes it from the server
 * copy. Synchronize finds the dataset by component ID and folder and asks the
 * synchronizable-dataset provider to drop events flagged Removed. It pushes what remains to the
 * server as a Create, and only if that push succeeds does it pull the server copy back with an
 * overwrite strategy. When the pull also succeeds and the dataset carries the UpdatedInbox flag,
 * an invitation request goes to the observer, so both the pull and the invitation depend on the
 * push.
 */
#nullable enable

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Sync.Enums;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events;

/// <summary>
/// Handles newly created datasets that need synchronization.
/// </summary>
internal class NewDatasetSynchronizer : INewDatasetSynchronizer
{
    private readonly ILogger logger;
    private readonly IObserver<RequestInvitationEventArgs> requestInvitationObserver;
    private readonly ISynchronizableDatasetProvider synchronizableDatasetProvider;
    private readonly IDatasetFromServerSynchronizer fromServerSynchronizer;
    private readonly IDatasetToServerSynchronizer toServerSynchronizer;
    private readonly IDatasetProvider datasetProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="NewDatasetSynchronizer"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="requestInvitationObserver">The invitation observer.</param>
    /// <param name="datasetProvider">The dataset's provider.</param>
    /// <param name="synchronizableDatasetProvider">The dataset provider.</param>
    /// <param name="fromServerSynchronizer">The server to client synchronizer.</param>
    /// <param name="toServerSynchronizer">The client to server synchronizer.</param>
    public NewDatasetSynchronizer(
        ILogger logger,
        IObserver<RequestInvitationEventArgs> requestInvitationObserver,
        IDatasetProvider datasetProvider,
        ISynchronizableDatasetProvider synchronizableDatasetProvider,
        IDatasetFromServerSynchronizer fromServerSynchronizer,
        IDatasetToServerSynchronizer toServerSynchronizer)
    {
        this.logger = logger;
        this.requestInvitationObserver = requestInvitationObserver;
        this.datasetProvider = datasetProvider;
        this.synchronizableDatasetProvider = synchronizableDatasetProvider;
        this.fromServerSynchronizer = fromServerSynchronizer;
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

        // A dataset removed from the database before this runs is logged as an error and ends the
        // call without throwing.
        if (!datasetProvider.TryGetByComponentIdAndFolder(componentId, folderId, out var newDataset))
        {
            logger.LogError($"{nameof(NewDatasetSynchronizer)}: Can't create event {componentId} because it no longer exists in the database.");
            return;
        }

        // FirstOrDefault gives null for a dataset with no events, and the interpolation then
        // leaves the summary part of the message empty.
        logger.LogInfo($"{nameof(NewDatasetSynchronizer)}: Executed for dataset {newDataset.FirstOrDefault()?.Summary} with component ID {newDataset.ComponentIdentifier} and folder {newDataset.FolderId}");

        // The provider returns false when every event is flagged Removed, so nothing is sent.
        // Otherwise it yields a new dataset holding only the events not flagged Removed.
        if (synchronizableDatasetProvider.TryGetSynchronizableDataset(newDataset, out var synchronizableDataset))
        {
            logger.LogInfo("NewDatasetSynchronizer: Syncing event to server");
            // The Continue fault strategy is passed here, whereas the removal path passes Abort.
            var toServerSyncResult = await toServerSynchronizer.Synchronize(
                synchronizableDataset,
                SyncToServerFaultStrategy.Continue,
                SyncToServerOperationType.Create,
                cancellationToken);

            // Any state other than Success skips the pull and the invitation, and only the
            // completion message is logged after it.
            if (toServerSyncResult.OperationResult == SyncOperationState.Success)
            {
                logger.LogInfo($"{nameof(NewDatasetSynchronizer)}.{nameof(Synchronize)}: dataset {newDataset.ComponentIdentifier} successfully synced TO server");
                logger.LogInfo("NewDatasetSynchronizer: Syncing event from server");

                // The filtered dataset is pulled, not newDataset, so events flagged Removed take
                // no part in the overwrite.
                var syncFromServerOperationState = await fromServerSynchronizer.Synchronize(
                    synchronizableDataset,
                    SyncFromServerStrategy.Overwrite,
                    true,
                    cancellationToken);

                // The flag is read from the unfiltered newDataset, and the event args below carry
                // that unfiltered dataset too.
                if (syncFromServerOperationState == SyncOperationState.Success
                    && newDataset.HasSyncFlag(SyncFlag.UpdatedInbox))
                {
                    requestInvitationObserver.OnNext(new RequestInvitationEventArgs { Dataset = newDataset });
                }
            }
        }
        else
        {
            // Reached when every event in the dataset was flagged Removed.
            logger.LogInfo($"{nameof(NewDatasetSynchronizer)}: dataset {newDataset?.ComponentIdentifier} aborting sync operation");
        }

        // Logged on every path that got past the lookup, including a failed push or pull.
        logger.LogInfo($"{nameof(NewDatasetSynchronizer)}: Completed synchronization for dataset {newDataset.FirstOrDefault()?.Summary} with component ID {newDataset.ComponentIdentifier} and folder {newDataset.FolderId}");
    }
}

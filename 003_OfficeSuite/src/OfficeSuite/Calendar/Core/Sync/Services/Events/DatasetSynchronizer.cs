/*
 * Sends one dataset's synchronization to the removed, new or updated handler, chosen by its
 * SyncFlag, and then logs completion.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events;

internal class DatasetSynchronizer(
    ILogger logger,
    INewDatasetSynchronizer newDatasetSynchronizer,
    IUpdatedDatasetSynchronizer updatedDatasetSynchronizer,
    IRemovedDatasetSynchronizer removedDatasetSynchronizer) : IDatasetSynchronizer
{
    protected readonly ILogger logger = logger;

    public virtual async Task Synchronize(
        string? remoteId,
        string componentId,
        ulong folderId,
        SyncFlag syncFlag,
        CancellationToken cancellationToken,
        CancellationToken shutdownToken)
    {
        // The order of checks decides combined flags: Removed wins over New and Updated, and New
        // wins over Updated.
        if (syncFlag.HasFlag(SyncFlag.Removed))
        {
            await removedDatasetSynchronizer.Synchronize(componentId, folderId, shutdownToken);
        }
        else if (syncFlag.HasFlag(SyncFlag.New))
        {
            await newDatasetSynchronizer.Synchronize(componentId, folderId, shutdownToken);
        }
        else if (syncFlag.HasFlag(SyncFlag.Updated))
        {
            // Only the updated path also receives cancellationToken; the other two get
            // shutdownToken alone.
            await updatedDatasetSynchronizer.Synchronize(componentId, folderId, cancellationToken, shutdownToken);
        }
        else
        {
            // A flag with none of the three bits set throws, and the completion log below is
            // skipped.
            throw new InvalidOperationException($"Unsupported sync flag: {syncFlag}");
        }

        logger.LogInfo($"{nameof(DatasetSynchronizer)}: Completed Synchronization for dataset with ID {componentId} with Remote ID {remoteId}. FolderId: {folderId} \n. With SyncFlag: {syncFlag}");
    }
}

/*
 * Pulls one event dataset from the server through a protocol synchronizer, then writes the server
 * copy to local storage according to the chosen strategy. A successful pull that returns data
 * always notifies the completion observer, whichever strategy applies and whether or not anything
 * was written. A failed pull deletes the local dataset instead. The protocol's result state is
 * returned to the caller as is.
 */
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Events;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ServerToClient;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync.Enums;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events
{
    /// <inheritdoc/>
    internal class DatasetFromServerSynchronizer(
        IObserver<EventSynchronizationCompletedEventArgs> eventSynchronizationCompletedObserver,
        IServerDatasetService datasetService,
        ILogger logger,
        IDatasetFromServerProtocolSynchronizer fromServerSynchronizer) : IDatasetFromServerSynchronizer
    {
        /// <inheritdoc/>
        public async Task<SyncOperationState> Synchronize(
            EventDataset dataset,
            SyncFromServerStrategy strategy,
            bool removeNewFlag,
            CancellationToken cancellationToken)
        {
            // The dataset is rejected before logging because the log message reads its properties.
            if (dataset is null)
            {
                throw new ArgumentNullException(nameof(dataset));
            }

            logger.LogInfo($"{nameof(DatasetFromServerSynchronizer)}" +
                $": Executed for dataset {dataset.FirstOrDefault()?.Summary}" +
                $" with Component ID {dataset.ComponentIdentifier}" +
                $" and folder {dataset.FolderId}." +
                $" \n  Strategy: {strategy}." +
                $" \n  RemoveNewFlag: {removeNewFlag}.");

            // Sync FROM server.
            var result = await fromServerSynchronizer.Synchronize(
                dataset,
                cancellationToken);
            
            // A successful result with null Data and any state other than Success or Failure cause
            // no local change, only the final log.
            if (result.State == SyncOperationState.Success && result.Data is not null)
            {
                // A strategy that is neither of the two handled here skips the local write but
                // still raises the completion notification below.
                if (strategy == SyncFromServerStrategy.Overwrite)
                {
                    datasetService.Update(
                        result.Data,
                        new UpdateOptions() { SendEmailOptions = SendEmailOptions.DontSend });
                }
                else if (strategy == SyncFromServerStrategy.OverwriteIfLocalCopyIsUnchanged)
                {
                    // The local dataset is passed together with the server copy, and the returned
                    // flag reports whether the write took place.
                    var updated = datasetService.UpdateIfUnchanged(
                        dataset,
                        result.Data,
                        new UpdateOptions() { SendEmailOptions = SendEmailOptions.DontSend });
                    // The New flag is cleared only after a conditional update succeeded and the
                    // caller asked for it; the Overwrite branch never clears it.
                    if (updated && removeNewFlag)
                    {
                        datasetService.TryClearFlag(
                            dataset.ComponentIdentifier,
                            dataset.FolderId,
                            Organizer.Common.Enums.SyncFlag.New);
                    }
                }

                // The component and folder ids are taken from the server copy rather than from the
                // dataset that was passed in.
                eventSynchronizationCompletedObserver.OnNext(new EventSynchronizationCompletedEventArgs()
                {
                    SyncDate = DateTime.UtcNow,
                    ComponentId = result.Data.ComponentIdentifier,
                    FolderId = result.Data.FolderId,
                });

                logger.LogInfo($"{nameof(DatasetFromServerSynchronizer)}" +
                    $": Successfully synced FROM server dataset {dataset.FirstOrDefault()?.Summary}" +
                    $" with Component ID {dataset.FirstOrDefault()?.ComponentIdentifier}" +
                    $" and folder {dataset?.FirstOrDefault()?.FolderId}");
            }
            else if (result.State == SyncOperationState.Failure)
            {
                // Both this delete and the updates above suppress emails, but this delete
                // explicitly raises an event.
                logger.LogError($"{nameof(DatasetFromServerSynchronizer)}" +
                    $": Failed to sync FROM server dataset {dataset?.FirstOrDefault()?.Summary}" +
                    $" with Component ID {dataset?.FirstOrDefault()?.ComponentIdentifier}" +
                    $" and folder {dataset?.FirstOrDefault()?.FolderId}." +
                    $" \n Deleting dataset the failed dataset.");

                // Some error occurred while syncing this event - we should delete it.
                datasetService.Delete(dataset, new DeleteOptions()
                {
                    SendEmailOptions = SendEmailOptions.DontSend,
                    RaiseEvent = true,
                });
            }

            logger.LogInfo($"{nameof(DatasetFromServerSynchronizer)}" +
                    $": Completed synchronization for dataset {dataset.FirstOrDefault()?.Summary}" +
                    $" with Component ID {dataset.FirstOrDefault()?.ComponentIdentifier}" +
                    $" and folder {dataset?.FirstOrDefault()?.FolderId}");
            // The protocol state is returned even when the conditional update was skipped, so
            // Success does not guarantee that local data changed.
            return result.State;
        }
    }
}

/*
 * Sets the ComponentSequence values of a local event dataset from the server's copy of the same
 * dataset. If the root is flagged Rescheduled, only the root changes: it goes one above the
 * highest server sequence, or one above its own if the server has none. Otherwise each entity
 * takes the sequence of the server entity with the same RecurrenceId, or else the root's, and then
 * goes up by one if it is itself flagged Rescheduled.
 */
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events;

internal class DatasetSequenceUpdater(ILogger logger) : IDatasetSequenceUpdater
{
    public void UpdateSequence(EventDataset dataset, EventDataset? serverDataset)
    {
        // Both arguments are required, and serverDataset is checked first; an empty server dataset
        // is valid and handled below.
        if (serverDataset is null)
        {
            throw new ArgumentNullException(nameof(serverDataset));
        }

        if (dataset is null)
        {
            throw new ArgumentNullException(nameof(dataset));
        }

        logger.LogInfo($"{nameof(DatasetSequenceUpdater)}: Executed for dataset {dataset.FirstOrDefault()?.Summary} with ID {dataset?.ComponentIdentifier} FolderId: {dataset?.FolderId}");

        if (dataset.HasRoot && dataset.Root.SyncFlag.HasFlag(SyncFlag.Rescheduled))
        {
            logger.LogInfo($"{nameof(DatasetSequenceUpdater)}: Dataset {dataset?.ComponentIdentifier} has root with rescheduling changes. Current root sequence: {dataset?.Root?.ComponentSequence}");

            if (serverDataset.Any())
            {
                // The root's own current value is ignored here; for example, server sequences 2
                // and 5 give the root 6.
                dataset.Root.ComponentSequence = serverDataset.Max(e => e.ComponentSequence) + 1;
            }
            else
            {
                logger.LogWarn($"{nameof(DatasetSequenceUpdater)}: Dataset {dataset?.ComponentIdentifier} is not on the server! The dataset's root sequence will be incremented.");

                // With no server copy to compare against, the root simply moves one past its local
                // value.
                dataset.Root.ComponentSequence++;
            }

            logger.LogInfo($"{nameof(DatasetSequenceUpdater)}: Dataset {dataset?.ComponentIdentifier} has root with NEW sequence {dataset?.Root?.ComponentSequence}");
        }
        else
        {
            foreach (var calendarEntity in dataset)
            {
                // Entities are matched by RecurrenceId, and the first match wins; an entity with
                // no match and no root keeps its own sequence.
                var serverEntity = serverDataset?.Where(e => e.RecurrenceId == calendarEntity.RecurrenceId).FirstOrDefault();

                logger.LogInfo($"{nameof(DatasetSequenceUpdater)}: Event {dataset?.Root?.ComponentSequence} with RecurrenceId: {calendarEntity.RecurrenceId} has sequence {calendarEntity.ComponentSequence}");

                if (serverEntity is not null)
                {
                    calendarEntity.ComponentSequence = serverEntity.ComponentSequence;
                }
                else if (dataset.HasRoot)
                {
                    calendarEntity.ComponentSequence = dataset.Root.ComponentSequence;
                }

                // This step runs after the copy, so a rescheduled occurrence ends one above the
                // server value: server 3 gives 4.
                if (calendarEntity.SyncFlag.HasFlag(SyncFlag.Rescheduled))
                {
                    calendarEntity.ComponentSequence++;
                }

                logger.LogInfo($"{nameof(DatasetSequenceUpdater)}: Event {dataset?.Root?.ComponentSequence} with RecurrenceId: {calendarEntity.RecurrenceId} has NEW sequence {calendarEntity.ComponentSequence}");
            }
        }

        logger.LogInfo($"{nameof(DatasetSequenceUpdater)}: Completed synchronization for dataset {dataset.FirstOrDefault()?.Summary} with ID {dataset!.ComponentIdentifier} FolderId: {dataset.FolderId}");
    }
}

/*
 * Removes events flagged for server removal from a dataset and reports whether anything is left to
 * synchronize.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.ClientToServer
{
    using Framework;
    using Storage.Data;
    using System;
    using System.Linq;

    internal class SynchronizableDatasetProvider : ISynchronizableDatasetProvider
    {
        private readonly ILogger logger;

        public SynchronizableDatasetProvider(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// The out value is always a new dataset, even when the method returns false, so callers
        /// must check the return value before using it.
        /// </summary>
        public bool TryGetSynchronizableDataset(EventDataset dataset, out EventDataset synchronizableDataset)
        {
            if (dataset == null)
            {
                throw new ArgumentNullException(nameof(dataset));
            }

            var isValid = true;

            synchronizableDataset = new EventDataset(
                dataset
                .Where(e => !e.SyncFlag.HasFlag(OfficeSuite.Organizer.Common.Enums.SyncFlag.RemoveFromServer))
                .ToList());

            // An empty input dataset also reaches this branch and returns false with the same
            // warning.
            if (!synchronizableDataset.Any())
            {
                isValid = false;
                this.logger.Log(LogType.Warning, $"Dataset {dataset?.UniqueIdentifier} had all events marked for removal. This means that the states of the dataset had changed before this synchronization operation had started.");
            }

            return isValid;
        }
    }
}

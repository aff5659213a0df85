#nullable enable

using System;
using System.Linq;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events;

/// <summary>
/// Provides a method to get a synchronizable dataset.
/// </summary>
internal class SynchronizableDatasetProvider : ISynchronizableDatasetProvider
{
    private readonly ILogger logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="SynchronizableDatasetProvider"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    public SynchronizableDatasetProvider(ILogger logger)
    {
        this.logger = logger;
    }

    /// <inheritdoc/>
    public bool TryGetSynchronizableDataset(EventDataset dataset, out EventDataset synchronizableDataset)
    {
        if (dataset == null)
        {
            throw new ArgumentNullException(nameof(dataset));
        }

        var hasSynchronizableChanges = true;
        // The out value is always assigned, even when false is returned. It is a new list, so
        // events flagged Removed stay in the caller's dataset.
        synchronizableDataset = new EventDataset(dataset.Where(e => !e.SyncFlag.HasFlag(SyncFlag.Removed)).ToList());
        // An empty result returns false. This also happens when the input dataset has no events at
        // all.
        if (!synchronizableDataset.Any())
        {
            // No event is left that is not marked for removal -> all events in the dataset are marked for removal -> wrong state in the database
            hasSynchronizableChanges = false;

            logger.LogWarn($"Dataset {dataset?.ComponentIdentifier} in Folder: {dataset?.FolderId} had all events marked for removal. This means that the states of the dataset had changed before this synchronization operation had started.");
        }

        return hasSynchronizableChanges;
    }
}

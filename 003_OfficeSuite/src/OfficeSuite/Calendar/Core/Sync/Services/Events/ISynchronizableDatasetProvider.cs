using System.Diagnostics.CodeAnalysis;
using OfficeSuite.Calendar.Storage.Data;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events;

/// <summary>
/// Provides filtered datasets to be used for synchronization.
/// Datasets can be from two sources:
/// 1. Client - datasets that are not yet synchronized with the server.
/// 2. Server - datasets that are already synchronized with the server.
/// 
/// Specific filtering.
/// 1. Removes occurrences that are already deleted before being synced with the server.
/// 2. Converts inbox events with no attendee information to a rootless dataset (in case they don't contain attendee info).
/// 3. Converts local removed datasets to a rootless dataset (in case the dataset is in draft).
/// </summary>
public interface ISynchronizableDatasetProvider
{
    /// <summary>
    /// Tries to provide a dataset to be used for synchronization.
    /// </summary>
    bool TryGetSynchronizableDataset(EventDataset dataset, out EventDataset synchronizableDataset);
}

using OfficeSuite.Calendar.Storage.Data;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events;

/// <summary>
/// Checks if the local inbox events are stale. This means that the events from the server for the last request for free busy are newer that the ones from the client.
/// </summary>
public interface IStaleInboxDatasetChecker
{
    /// <summary>
    /// True when the server copy is newer than the local inbox copy.
    /// </summary>
    bool IsStale(EventDataset localDataset, EventDataset serverDataset);
}

using OfficeSuite.Calendar.Storage.Data;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events;

/// <summary>
/// Decides whether local changes should win over the server copy.
/// </summary>
public interface IClientDatasetToServerDatasetComparer
{
    /// <summary>
    /// Determines whether the local dataset is newer than the server dataset.
    /// The comparison order is as follows: Root, Exception Occurrences and Master Occurrence.<br/>
    /// Consider the following example (v represents version of a dataset):
    /// Client: Root[v:16] - Occurrence1[v:16] - Occurrence2[v:16] - Occurrence6[v:7] - Occurrence7[v:6] - Master[v:15]<br/>
    /// Server: Root[v:15] - Occurrence1[v:15] - Occurrence6[v:6] - Master[v:15]<br/>
    /// In this example we will check if the dataset is stale.
    /// </summary>
    bool IsLocalDatasetNewerThanServerDataset(EventDataset localDataset, EventDataset serverDataset);
}

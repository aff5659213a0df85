using OfficeSuite.Calendar.Storage.Data;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events
{
    /// <summary>
    /// Aligns sequence numbers between the local and server copies of a dataset.
    /// </summary>
    public interface IDatasetSequenceUpdater
    {
        /// <summary>
        /// Updates the sequence of the datasets.
        /// In case if the local dataset has sequence 0 it takes the sequence of the server dataset.
        /// In case the server dataset sequence is "lower" then the client dataset sequence the sequence is being updated on the server.<br/>
        /// For example if the server dataset has the following integrity:
        /// Root[v:4,sq:2] - Occurrence1[v:2,sq:3] - Master[v:2,sq:3]
        /// and the client dataset following:
        /// Root[v:3,sq:2] - Occurrence1[v:1,sq:4] - Master[v:1,sq:4]
        /// we can see that the server count is bigger 2<4. This implies that the server is out of sync and we update the dataset sequence on server dataset.
        /// </summary>
        void UpdateSequence(EventDataset localDataset, EventDataset serverDataset);
    }
}

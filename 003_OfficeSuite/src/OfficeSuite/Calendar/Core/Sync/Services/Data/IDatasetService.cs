using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Storage.Data;

namespace OfficeSuite.Calendar.Core.Sync.Services.Data
{
    /// <summary>
    /// Stores, updates and deletes event datasets; each call returns whether it succeeded.
    /// </summary>
    public interface IDatasetService
    {
        /// <summary>
        /// Checks if dataset exists in DB based on component id and folder id.
        /// </summary>
        bool DatasetExists(string componentId, ulong folderId);

        /// <summary>
        /// Inserts entry in DB.
        /// Performs post-processing.
        /// </summary>
        bool Insert(EventDataset eventDataset, InsertOptions options);

        /// <summary>
        /// Deletes entry from DB.
        /// </summary>
        bool Delete(EventDataset eventDataset, DeleteOptions options);

        /// <summary>
        /// Updates entry using version check.
        /// Performs post-processing.
        /// </summary>
        bool Update(EventDataset updatedDataset, UpdateOptions options);
    }
}

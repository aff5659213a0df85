using Synchronizer.Storage.Data;
using System.Collections.Generic;

namespace Synchronizer.Storage.Contracts
{
    /// <summary>
    /// Storage for recently used cloud files, looked up by cloud file key.
    /// </summary>
    public interface IRecentRepository
    {
        /// <summary>
        /// Inserts or replace the specified recent files.
        /// </summary>
        void InsertOrReplaceRange(IEnumerable<DbCloudRecentFile> recentFile);

        /// <summary>
        /// Updates the specified recent file.
        /// </summary>
        void Update(DbCloudRecentFile item);

        /// <summary>
        /// Gets all recent files
        /// </summary>
        /// <returns>Collection of the recent files</returns>
        IReadOnlyCollection<DbCloudRecentFile> GetAll();

        /// <summary>
        /// Gets a recent file by the CloudFileKey
        /// </summary>
        /// <param name="cloudFileKey">The cloud file key.</param>
        /// <returns>Recent file</returns>
        DbCloudRecentFile GetByKey(string cloudFileKey);

        /// <summary>
        /// Deletes all recent files
        /// </summary>
        void DeleteAll();
    }
}

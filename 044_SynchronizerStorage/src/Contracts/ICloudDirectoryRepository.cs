using System.Collections.Generic;
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Contracts;


/// <summary>
/// Storage for the cloud directories known to the client.
/// </summary>
public interface ICloudDirectoryRepository
{
    /// <summary>
    /// Gets the cloud directories.
    /// </summary>
    IReadOnlyList<CloudDirectory> GetCloudDirectories();

    /// <summary>
    /// Inserts or replace the given cloud directory.
    /// </summary>
    /// <param name="dir">Cloud directory.</param>
    void InsertOrReplace(CloudDirectory dir);

    /// <summary>
    /// Deletes a cloud directory by the given key.
    /// </summary>
    /// <param name="key">The key.</param>
    bool Delete(string key);

    /// <summary>
    /// Deletes all cloud directories
    /// </summary>
    void DeleteAll();

    /// <summary>
    /// Bulk insert.
    /// </summary>
    /// <param name="cloudDirectories">Cloud directories</param>
    void InsertBatch(IEnumerable<CloudDirectory> cloudDirectories);
}

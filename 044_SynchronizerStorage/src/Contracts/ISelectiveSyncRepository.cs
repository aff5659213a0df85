using System.Collections.Generic;
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Contracts;


/// <summary>
/// Storage for which cloud folders take part in selective sync.
/// </summary>
public interface ISelectiveSyncRepository
{
    /// <summary>
    /// Gets the selective sync directories.
    /// </summary>
    IReadOnlyList<SelectiveSyncDirectory> GetSelectiveSyncDirectories();

    /// <summary>
    /// Updates selective sync directories by the given key.
    /// </summary>
    /// <param name="isSelectedByKey">Key = the directory key, Value = the new value</param>
    void SetSelectiveSyncSelected(Dictionary<string, bool> isSelectedByKey);

    /// <summary>
    /// Deletes selective sync directories by the given keys.
    /// </summary>
    /// <param name="keys">The keys of the selective sync directories.</param>
    int Delete(IEnumerable<string> keys);

    /// <summary>
    /// Deletes a selective sync directory by the given key.
    /// </summary>
    /// <param name="key">The key.</param>
    bool DeleteSelected(string key);

    /// <summary>
    /// Deletes all selective sync
    /// </summary>
    void DeleteAll();

    /// <summary>
    /// Bulk insert.
    /// </summary>
    void InsertBatch(IEnumerable<SelectiveSyncDirectory> selectiveSyncDirectories);
}

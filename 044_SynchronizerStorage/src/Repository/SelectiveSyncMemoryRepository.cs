/*
 * Holds selective-sync directories in an in-process dictionary keyed by Key, mirroring the SQLite
 * repository's behaviour without persistence. Batch insert is not supported.
 */
using System;
using System.Collections.Generic;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Repository;

public class SelectiveSyncMemoryRepository : ISelectiveSyncRepository
{
    private readonly Dictionary<string, SelectiveSyncDirectory> selectiveSyncDirectories;

    public SelectiveSyncMemoryRepository()
    {
        this.selectiveSyncDirectories = new Dictionary<string, SelectiveSyncDirectory>();
    }

    public IReadOnlyList<SelectiveSyncDirectory> GetSelectiveSyncDirectories()
    {
        return new List<SelectiveSyncDirectory>(this.selectiveSyncDirectories.Values);
    }

    public void SetSelectiveSyncSelected(Dictionary<string, bool> isSelectedByKey)
    {
        // Each entry creates a fresh record that replaces any existing one for that key, so only
        // Key and IsSelected carry over.
        foreach (KeyValuePair<string, bool> kvp in isSelectedByKey)
        {
            var dbDir = new SelectiveSyncDirectory
            {
                Key = kvp.Key,
                IsSelected = kvp.Value
            };

            this.InsertOrReplace(dbDir);
        }
    }

    public int Delete(IEnumerable<string> keys)
    {
        var affected = 0;
        foreach (string key in keys)
        {
            // Remove returns false for absent keys, so only entries actually removed are counted.
            // For example, keys {a, a, b} with only a stored give 1.
            if (this.selectiveSyncDirectories.Remove(key))
            {
                ++affected;
            }
        }
        return affected;
    }

    public bool DeleteSelected(string key)
    {
        if (this.selectiveSyncDirectories.TryGetValue(key, out SelectiveSyncDirectory? dir))
        {
            // An entry that is not selected stays in place and the method returns false.
            return dir.IsSelected && this.selectiveSyncDirectories.Remove(key);
        }
        return false;
    }

    public void InsertBatch(IEnumerable<SelectiveSyncDirectory> selectiveSyncDirectories)
    {
        // Batch insert is not available in memory.
        throw new NotSupportedException();
    }

    public void DeleteAll()
    {
        this.selectiveSyncDirectories.Clear();
    }

    private void InsertOrReplace(SelectiveSyncDirectory dbDir)
    {
        // Overwrites any entry with the same key.
        this.selectiveSyncDirectories[dbDir.Key] = dbDir;
    }
}

/*
 * Keeps cloud directories in an in-process dictionary keyed by CloudDirectory.Key, serving the
 * same interface as the SQLite repository. Data is lost with the instance, and batch insert is not
 * supported.
 */
using System;
using System.Collections.Generic;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Repository;

public class CloudDirectoryMemoryRepository : ICloudDirectoryRepository
{
    private readonly Dictionary<string, CloudDirectory> cloudDirectories;

    public CloudDirectoryMemoryRepository()
    {
        // Uses the default comparer, so keys are matched case-sensitively.
        this.cloudDirectories = new Dictionary<string, CloudDirectory>();
    }

    public void InsertOrReplace(CloudDirectory dir)
    {
        // An existing entry with the same key is replaced, as with the database InsertOrReplace.
        this.cloudDirectories[dir.Key] = dir;
    }

    public IReadOnlyList<CloudDirectory> GetCloudDirectories()
    {
        // Returns a copy, so later changes to the dictionary do not alter a list already handed
        // out.
        return new List<CloudDirectory>(this.cloudDirectories.Values);
    }

    public bool Delete(string key)
    {
        return this.cloudDirectories.Remove(key);
    }

    public void InsertBatch(IEnumerable<CloudDirectory> cloudDirectories)
    {
        // Batch insert is not available in memory; callers must use InsertOrReplace.
        throw new NotSupportedException();
    }

    public void DeleteAll()
    {
        this.cloudDirectories.Clear();
    }
}

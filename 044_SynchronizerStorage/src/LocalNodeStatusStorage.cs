using System;
using System.Collections.Generic;
using System.Linq;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;

namespace Synchronizer.Storage;

/// <summary>
/// In-memory sync state per local path, keyed case-insensitively so paths differing only in letter
/// case share one entry. Not synchronized for concurrent access.
/// </summary>
public class LocalNodeStatusStorage : ILocalNodeStatusStorage
{
    private readonly Dictionary<string, LocalNodeStatusEntity> statuses;

    public LocalNodeStatusStorage()
    {
        this.statuses = new Dictionary<string, LocalNodeStatusEntity>(StringComparer.OrdinalIgnoreCase);
    }

    public Status GetStatus(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException(nameof(path));
        }

        // Try to find the last status for this path
        if (this.statuses.TryGetValue(path, out LocalNodeStatusEntity? statusEntity))
        {
            return statusEntity.Status;
        }

        // No information found, so no status was set for this path.
        return Status.None;
    }

    /// <summary>
    /// Like GetStatus, but an entry that is UpToDate while SyncingChildrenCount is above zero
    /// reports Syncing, so a folder shows as busy until all its children finish.
    /// </summary>
    public Status GetStatusWithChildren(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException(nameof(path));
        }

        // Try to find the last status for this path
        if (this.statuses.TryGetValue(path, out LocalNodeStatusEntity? statusEntity))
        {
            // Check if status is UpToDate, but it has children currently syncing
            if (statusEntity.Status == Status.UpToDate && statusEntity.SyncingChildrenCount > 0)
            {
                return Status.Syncing;
            }

            return statusEntity.Status;
        }

        // No information found, so no status was set for this path.
        return Status.None;
    }

    /// <summary>
    /// Returns the live key collection; changing the storage while enumerating it throws, so
    /// callers that modify entries must copy it first.
    /// </summary>
    public IEnumerable<string> GetAllPaths()
    {
        return this.statuses.Keys;
    }

    /// <summary>
    /// Returns the UTC time stored as the path's last change. A changed status gets a new entity
    /// built from the old one; an unchanged status only refreshes the timestamp on the existing
    /// entity.
    /// </summary>
    public DateTime SetStatus(string path, Status syncStatus)
    {
        if (path == null)
        {
            throw new ArgumentNullException(nameof(path));
        }

        LocalNodeStatusEntity newEntityStatus;

        if (this.statuses.TryGetValue(path, out LocalNodeStatusEntity? entityStatus))
        {
            // Check if the status has really changed
            if (entityStatus.Status != syncStatus)
            {
                // A new entity rather than a mutation, so any reference handed out earlier keeps
                // the old status.
                newEntityStatus = new LocalNodeStatusEntity(entityStatus, syncStatus);

                this.statuses[path] = newEntityStatus;
            }
            else
            {
                // Do not save a new reference, but update existing one
                // The problem was, that we need to update the updated time only, and let all the other data as it is.
                newEntityStatus = entityStatus;
                newEntityStatus.LastChangedDateUtc = DateTime.UtcNow;
            }
        }
        else
        {
            // Status for this path was never set before
            newEntityStatus = new LocalNodeStatusEntity(syncStatus);
            this.statuses[path] = newEntityStatus;
        }

        return newEntityStatus.LastChangedDateUtc;
    }

    /// <summary>
    /// Does nothing for a path with no entry, so children counts are never tracked for unknown
    /// paths. The delta may be negative; any clamping is up to the entity constructor.
    /// </summary>
    public void ChangeSyncingChildrenCount(string path, int delta)
    {
        if (path == null)
        {
            throw new ArgumentNullException(nameof(path));
        }

        if (this.statuses.TryGetValue(path, out LocalNodeStatusEntity? row))
        {
            var newRow = new LocalNodeStatusEntity(row, delta);
            this.statuses[path] = newRow;
        }
    }

    /// <summary>
    /// Moves every entry whose key starts with oldPath to the same suffix under newPath and returns
    /// the new keys. Matching is a plain prefix test, so "c:\a" also matches "c:\ab".
    /// </summary>
    public IEnumerable<string> ReplacePath(string oldPath, string newPath)
    {
        if (oldPath == null)
        {
            throw new ArgumentNullException(nameof(oldPath));
        }

        if (newPath == null)
        {
            throw new ArgumentNullException(nameof(newPath));
        }

        // Both paths are lowered before use, so moved keys are stored in lower case; lookups still
        // match because the dictionary ignores case.
        newPath = newPath.ToLower();
        oldPath = oldPath.ToLower();
        var newRows = new List<string>();
        // Keys are copied first because the loop removes and adds entries, which would break
        // enumeration of the live key collection.
        IEnumerable<string> paths = this.GetAllPaths().ToList();

        foreach (string path in paths)
        {
            if (path.StartsWith(oldPath, StringComparison.OrdinalIgnoreCase) && statuses.Remove(path, out var entity))
            {
                // Example: oldPath "c:\a", newPath "c:\b", key "c:\a\f.txt" gives "c:\b\f.txt".
                string newLocalPath = newPath + path.Remove(0, oldPath.Length);
                this.statuses[newLocalPath] = entity;
                newRows.Add(newLocalPath);
            }
        }

        return newRows;
    }

    public void DeleteStatus(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException(nameof(path));
        }

        this.statuses.Remove(path);
    }

    public void DeleteAll()
    {
        this.statuses.Clear();
    }

    public DateTime? GetDateModifiedBySynchronizer(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException(nameof(path));
        }

        if (this.statuses.TryGetValue(path, out LocalNodeStatusEntity? entityStatus))
        {
            return entityStatus.DateModifiedBySynchronizerUtc;
        }

        return null;
    }

    /// <summary>
    /// Only updates an existing entry; for an unknown path the date is dropped.
    /// </summary>
    public void SetDateModifiedBySynchronizer(string path, DateTime? dateTime)
    {
        if (path == null)
        {
            throw new ArgumentNullException(nameof(path));
        }

        if (this.statuses.TryGetValue(path, out LocalNodeStatusEntity? entityStatus))
        {
            entityStatus.DateModifiedBySynchronizerUtc = dateTime;
        }
    }

    public DateTime? GetLastStatusChangedDate(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException(nameof(path));
        }

        // Try to find the last status for this path
        if (this.statuses.TryGetValue(path, out LocalNodeStatusEntity? statusEntity))
        {
            return statusEntity.LastChangedDateUtc;
        }

        // No information found, so no status was set for this path.
        return null;
    }
}

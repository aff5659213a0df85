/*
 * Contract for storing sync state by path. It keeps a status for each path and a count of syncing
 * children changed by deltas. It also keeps the date the synchronizer last wrote a path and the
 * date its status last changed.
 */
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using System;
using System.Collections.Generic;

namespace Synchronizer.Storage
{
    public interface ILocalNodeStatusStorage
    {
        Status GetStatus(string path);

        Status GetStatusWithChildren(string path);

        public IEnumerable<string> GetAllPaths();

        DateTime SetStatus(string path, Status syncStatus);

        void ChangeSyncingChildrenCount(string path, int delta);

        IEnumerable<string> ReplacePath(string oldPath, string newPath);

        void DeleteStatus(string path);

        void DeleteAll();

        DateTime? GetDateModifiedBySynchronizer(string path);

        void SetDateModifiedBySynchronizer(string path, DateTime? dateTime);

        DateTime? GetLastStatusChangedDate(string path);
    }
}

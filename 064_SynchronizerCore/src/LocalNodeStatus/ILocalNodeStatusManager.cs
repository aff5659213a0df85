/*
 * Contract for tracking a sync Status per path, along with the date of the last status change and
 * the date the synchronizer last modified the path. Some setters also notify the shell while
 * others only store the value. A rename updates the old and new paths in one call, and deletion
 * works per path, recursively or for every stored path.
 */
using Synchronizer.Storage.Enumerations;
using System;
using System.Collections.Generic;

namespace Synchronizer.Core.LocalNodeStatus
{
    public interface ILocalNodeStatusManager
    {
        DateTime SetStatusAndNotifyShell(string path, Status newStatus);

        void SetStatus(string relativePath, Status newStatus);

        void SetStatusForRenameAndNotifyShell(Status newStatus, string oldPath,
            string newPath);

        Status GetStatus(string path);

        void SetDateModifiedBySynchronizer(string path, DateTime? dateTime);

        DateTime? GetLastStatusChangedDate(string path);

        DateTime? GetDateModifiedBySynchronizer(string path);

        IEnumerable<string> GetAllPaths();

        void DeleteStatus(string path);

        void DeleteStatusRecursive(string path);

        void DeleteAllStatusesAndNotify();

        void DeleteAll();
    }
}

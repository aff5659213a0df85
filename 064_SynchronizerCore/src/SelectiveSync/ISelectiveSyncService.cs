/*
 * Contract for choosing which cloud directories to sync. It raises events when cloud directories
 * appear, are renamed, change size, are deleted or become up to date, plus a general change event.
 * It also reads, updates, stores and clears cloud and selective sync directory records.
 */
using System;
using Synchronizer.Core.EventArguments;
using Synchronizer.Storage.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Synchronizer.Core.SelectiveSync;

public interface ISelectiveSyncService
{
    event EventHandler<CloudDirectoryNewArgs> CloudDirectoryNew;
    event EventHandler<CloudDirectoryRenamedArgs> CloudDirectoryRenamed;
    event EventHandler<CloudDirectorySizeChangedArgs> CloudDirectorySizeChanged;
    event EventHandler<CloudDirectoryDeletedArgs> CloudDirectoryDeleted;
    event EventHandler<CloudDirectoryUpToDateArgs> CloudDirectoryUpToDate;
    event EventHandler SelectiveSyncChanges;

    IEnumerable<SelectiveSyncDirectory> GetSelectiveSyncDirectories();

    IEnumerable<CloudDirectory> GetCloudDirectories();

    Task UpdateCloudDirectories(Drive.MSUser user);

    /// <summary>
    /// Takes a selection flag for each directory key plus the keys to delete, in a single call.
    /// </summary>
    void SaveSelectiveSyncDirectories(Dictionary<string, bool> selectedByKeys, IEnumerable<string> deletedKeys);

    void DeleteSelectedSelectiveSyncDirectory(string key);

    void StoreCloudAndSelectiveSyncDirectories(IEnumerable<CloudDirectory> cloudDirectories,
        IEnumerable<SelectiveSyncDirectory> selectiveSyncDirectories);

    void Clear();
}

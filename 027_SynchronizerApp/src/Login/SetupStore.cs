/*
 * Mutable holder for setup data: the sync user, the cloud and selective-sync directory lists, and
 * whether the open-folder action was clicked.
 */
using Synchronizer.Core.Synchronization;
using Synchronizer.Storage.Data;
using System.Collections.Generic;

namespace SynchronizerApp.Login
{
    public class SetupStore
    {
        public SyncUser SyncUser { get; set; }

        public IEnumerable<CloudDirectory> CloudDirectories { get; set; }

        public IEnumerable<SelectiveSyncDirectory> SelectiveSyncDirectories { get; set; }

        public bool OpenFolderClicked { get; set; }
    }
}

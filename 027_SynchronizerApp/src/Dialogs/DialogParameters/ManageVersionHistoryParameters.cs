/*
 * Bundles a sync user, a file key and a full path into read-only dialog parameters; none of the
 * values is checked on construction.
 */
using QuareFen.Framework.Wpf.DialogService;

using Synchronizer.Core.Synchronization;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class ManageVersionHistoryParameters : IDialogParameters
    {
        public ManageVersionHistoryParameters(ISyncUser syncUser, string fileKey, string fullPath)
        {
            SyncUser = syncUser;
            FileKey = fileKey;
            FullPath = fullPath;
        }

        public ISyncUser SyncUser { get; }

        public string FileKey { get; }

        public string FullPath { get; }
    }
}

/*
 * Dialog parameters passing a single ISyncUser, read-only after construction, to the sync issues
 * dialog.
 */
using QuareFen.Framework.Wpf.DialogService;
using Synchronizer.Core.Synchronization;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class SyncIssuesDialogParameters : IDialogParameters
    {
        public SyncIssuesDialogParameters(ISyncUser syncUser)
        {
            SyncUser = syncUser;
        }

        public ISyncUser SyncUser { get; }
    }
}

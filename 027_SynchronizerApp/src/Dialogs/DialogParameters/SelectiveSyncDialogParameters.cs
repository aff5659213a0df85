/*
 * Dialog parameters that carry only an MSUser, fixed at construction, to the selective sync
 * dialog.
 */
using QuareFen.Framework.Wpf.DialogService;
using Synchronizer.Drive;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class SelectiveSyncDialogParameters : IDialogParameters
    {
        public SelectiveSyncDialogParameters(MSUser user)
        {
            User = user;
        }
        public MSUser User { get; }
    }
}

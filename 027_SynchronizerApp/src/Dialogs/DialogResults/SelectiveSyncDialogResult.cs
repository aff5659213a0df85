/*
 * Dialog result with one flag telling the caller whether the selective sync dialog made changes.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace SynchronizerApp.Dialogs.DialogResults
{
    public class SelectiveSyncDialogResult : IDialogResult
    {
        public SelectiveSyncDialogResult(bool hasChanges)
        {
            HasChanges = hasChanges;
        }

        public bool HasChanges { get; }
    }
}

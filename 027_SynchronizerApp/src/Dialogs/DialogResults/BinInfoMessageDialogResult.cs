/*
 * Dialog result pairing the user's BinInfoChoiceResult with a boolean IsChecked, both read-only
 * after construction.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace SynchronizerApp.Dialogs.DialogResults
{
    public class BinInfoMessageDialogResult : IDialogResult
    {
        public BinInfoMessageDialogResult(BinInfoChoiceResult result, bool isChecked)
        {
            Result = result;
            IsChecked = isChecked;
        }

        public BinInfoChoiceResult Result { get; }

        public bool IsChecked { get; }
    }
}

/*
 * Result of choosing a position: a fixed integer index and a confirmed flag. Unlike the index, the
 * flag stays settable after construction.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs.Results
{
    public class SelectPositionResult : QuareFen.Framework.Wpf.DialogService.IDialogResult
    {
        public SelectPositionResult(bool confirmed, int index)
        {
            this.Confirmed = confirmed;
            this.Index = index;
        }

        public int Index { get; }

        public bool Confirmed { get; set; }
    }
}

/*
 * Result of the scanning-progress dialog: a ScanningResult outcome and a page count. The page
 * count is zero when not given.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs.Results
{
    public class ScanningProgressResult : IDialogResult
    {
        public ScanningProgressResult(ScanningResult result, int pagesCount = 0)
        {
            this.Result = result;
            this.PagesCount = pagesCount;
        }

        public ScanningResult Result { get; }

        public int PagesCount { get; }
    }
}

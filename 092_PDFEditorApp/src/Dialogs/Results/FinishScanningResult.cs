/*
 * Result of the finish-scanning dialog; it holds only whether scanning should continue.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs.Results
{
    public class FinishScanningResult : IDialogResult
    {
        public FinishScanningResult(bool continueScanning)
        {
            this.ContinueScanning = continueScanning;
        }

        public bool ContinueScanning { get; }
    }
}

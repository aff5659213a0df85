/*
 * Passes a ScannersManager, a title and a continue-scanning flag to a scanning dialog. TriggeredBy
 * is optional and stays null when it is omitted.
 */
using QuareFen.Framework.Wpf.DialogService;
using PDFEditorApp.WIAScanners;

namespace PDFEditorApp.Dialogs.Parameters
{
    public class ScanningDialogsParameters : IDialogParameters
    {
        public ScanningDialogsParameters(ScannersManager manager, string title,
            bool continueScanning, string triggeredBy = null)
        {
            Manager = manager;
            Title = title;
            ContinueScanning = continueScanning;
            TriggeredBy = triggeredBy;
        }

        public ScannersManager Manager { get; }
        public string Title { get; }
        public bool ContinueScanning { get; }
        public string TriggeredBy { get; }
    }
}

using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace PDFEditorApp.WIAScanners.Dialogs
{
    public partial class SelectScannerDialog : DialogWindow, IDialogWindow
    {
        public SelectScannerDialog()
        {
            InitializeComponent();
        }
    }
}

using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace PDFEditorApp.WIAScanners.Dialogs
{
    public partial class SelectPositionDialog : DialogWindow, IDialogWindow
    {
        public SelectPositionDialog()
        {
            InitializeComponent();
        }
    }
}

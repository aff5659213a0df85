/*
 * Dialog window whose constructor only loads the content defined in its XAML markup.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;
using System.Windows;

namespace PDFEditorApp.WIAScanners.Dialogs
{
    public partial class FinishScanningDialog : DialogWindow, IDialogWindow
    {
        public FinishScanningDialog()
        {
            InitializeComponent();
        }
    }
}

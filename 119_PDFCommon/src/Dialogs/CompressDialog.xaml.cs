using QuareFen.Wpf.Dialogs;

namespace PDFCommon.Dialogs
{
    /// <summary>
    /// Interaction logic for CompressDialog.xaml (no part held the view: plainest form, bound to CompressDialogViewModel).
    /// </summary>
    public partial class CompressDialog : DialogWindow, QuareFen.Framework.Wpf.DialogService.IDialogWindow
    {
        public CompressDialog()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the convert options dialog window; the constructor only loads its XAML.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace MiraLor.Dialogs.ViewModels.Views
{
    public partial class SelectConvertOptionsDialog : DialogWindow2, IDialogWindow
    {
        public SelectConvertOptionsDialog()
        {
            InitializeComponent();
        }
    }
}

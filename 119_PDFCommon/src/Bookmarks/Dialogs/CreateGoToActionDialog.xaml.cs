/*
 * Code-behind for the go-to-page dialog, which ActionsControlViewModel.AddAction shows modally.
 */
using System.Windows;
using PDFCommon.Bookmarks.ViewModels;

namespace PDFCommon.Bookmarks.Dialogs
{
    public partial class CreateGoToActionDialog
    {
        public CreateGoToActionDialog()
        {
            InitializeComponent();
        }
    }
}

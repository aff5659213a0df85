/*
 * Code-behind for the go-to-page action dialog; it only loads its XAML.
 */
namespace PDFApp.Bookmarks.Dialogs
{
    public partial class CreateGoToActionDialog : MiraLor.DialogWindowBase
    {
        public CreateGoToActionDialog()
        {
            InitializeComponent();
        }
    }
}

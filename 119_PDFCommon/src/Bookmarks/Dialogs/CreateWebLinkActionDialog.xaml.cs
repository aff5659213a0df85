/*
 * Code-behind for the web-link dialog, shown modally by ActionsControlViewModel.AddAction with a
 * CreateWebLinkActionViewModel context.
 */
using System.Windows;
using PDFCommon.Bookmarks.ViewModels;

namespace PDFCommon.Bookmarks.Dialogs
{
    public partial class CreateWebLinkActionDialog
    {
        public CreateWebLinkActionDialog()
        {
            InitializeComponent();
        }
    }
}

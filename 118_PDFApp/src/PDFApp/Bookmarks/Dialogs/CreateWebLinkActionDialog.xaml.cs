/*
 * Code-behind for the web-link action dialog window; it only loads its XAML markup.
 */
using MiraLor;
using OfficeSuite.Localization;

namespace PDFApp.Bookmarks.Dialogs
{
    public partial class CreateWebLinkActionDialog : DialogWindowBase
    {
        public CreateWebLinkActionDialog()
        {
            InitializeComponent();
        }
    }
}

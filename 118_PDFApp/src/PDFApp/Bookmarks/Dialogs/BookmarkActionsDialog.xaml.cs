/*
 * Code-behind for the bookmark actions dialog window; it only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using MiraLor;

namespace PDFApp.Bookmarks.Dialogs
{
    public partial class BookmarkActionsDialog : DialogWindowBase
    {
        public BookmarkActionsDialog()
        {
            InitializeComponent();
        }
    }
}

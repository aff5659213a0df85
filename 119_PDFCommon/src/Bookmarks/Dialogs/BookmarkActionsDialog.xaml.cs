/*
 * Code-behind for the bookmark actions dialog; its constructor only builds the XAML-defined
 * content through InitializeComponent.
 */
using System.Windows;
using PDFCommon.Bookmarks.ViewModels;

namespace PDFCommon.Bookmarks.Dialogs
{
    /// <summary>
    /// Interaction logic for BookmarkActionsDialog.xaml
    /// </summary>
    public partial class BookmarkActionsDialog
    {
        public BookmarkActionsDialog()
        {
            InitializeComponent();            
        }
    }
}

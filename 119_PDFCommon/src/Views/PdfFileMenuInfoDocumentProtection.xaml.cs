/*
 * Code-behind for a control whose submenu list box closes the enclosing file menu whenever an item
 * is picked.
 */
using MiraLor;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace PDFCommon.Views
{
    public partial class PdfFileMenuInfoDocumentProtection : UserControl
    {
        public PdfFileMenuInfoDocumentProtection()
        {
            InitializeComponent();
        }


        private void xRadListBoxSubMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with no added items, and this
            // check makes that second call do nothing.
            if (e.AddedItems.Count > 0)
            {
                FileMenuWindowViewModel ViewModel = this.ParentOfType<FileMenuControl>()?.DataContext as FileMenuWindowViewModel;
                if (ViewModel != null)
                {
                    ViewModel.Close();
                }

                // Resetting to -1 lets the same item be picked again, since re-clicking an already
                // selected item raises no change.
                xRadListBoxSubMenu.SelectedIndex = -1;
            }
        }
    }
}

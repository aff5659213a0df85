using MiraLor;
using System.Windows.Controls;
using Telerik.Windows.Data;

namespace PDFApp.Views
{
    public partial class PdfFileMenuInfoDocumentProtection : UserControl
    {
        /// <summary>
        /// Clearing the selection lets the same entry be picked again. The SelectionChanged this
        /// raises has no added items, so the check above skips it.
        /// </summary>
        public PdfFileMenuInfoDocumentProtection()
        {
            InitializeComponent();
        }


        private void xRadListBoxSubMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                FileMenuWindowViewModel ViewModel = DataContext as FileMenuWindowViewModel;
                if (ViewModel != null)
                {
                    ViewModel.RunCommand(StartFileMenuItems.Close, false, null);
                }

                xRadListBoxSubMenu.SelectedIndex = -1;
            }
        }
    }
}

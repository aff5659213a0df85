/*
 * Code-behind for a fill effects window: it builds the window from its markup and closes it with a
 * true result when OK is clicked.
 */
using System.Windows;
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for FillEffectsDialog.xaml
    /// </summary>
    public partial class FillEffectsDialog : DialogWindow2
    {
        public FillEffectsDialog()
        {
            InitializeComponent();
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

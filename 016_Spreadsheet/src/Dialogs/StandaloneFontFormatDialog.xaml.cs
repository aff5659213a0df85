/*
 * Font format dialog code-behind: OK closes with a true DialogResult and Cancel with false, so the
 * caller can tell acceptance from dismissal.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for StandaloneFontFormatDialog.xaml
    /// </summary>
    public partial class StandaloneFontFormatDialog
    {
        public StandaloneFontFormatDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}

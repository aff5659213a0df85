/*
 * Closes the copy/move sheet dialog with a true result when OK is clicked; there is no other logic
 * here.
 */
using QuareFen.Wpf.Dialogs;
using System.Windows;

namespace Spreadsheet.Dialogs
{
    public partial class CopyMoveSheetDialog : DialogWindow2
    {
        public CopyMoveSheetDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

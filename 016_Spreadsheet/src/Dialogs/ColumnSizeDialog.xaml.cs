/*
 * Dialog window whose OK button sets DialogResult to true, which also closes the window when it
 * was shown modally.
 */
using System.Windows;
using System.Windows.Controls;
using MiraLor;


namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for ColumnSizeDialog.xaml
    /// </summary>
    public partial class ColumnSizeDialog : QuareFen.Wpf.Dialogs.DialogWindow2
    {
        public ColumnSizeDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}

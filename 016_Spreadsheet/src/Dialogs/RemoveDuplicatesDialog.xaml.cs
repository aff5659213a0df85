/*
 * Dialog code-behind whose OK button closes it with a true DialogResult; the constructor only
 * loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for RemoveDuplicatesDialog.xaml
    /// </summary>
    public partial class RemoveDuplicatesDialog
    {
        public RemoveDuplicatesDialog()
        {
            InitializeComponent();
        }
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}

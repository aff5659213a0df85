/*
 * Subtotals dialog code-behind: OK closes with a true result, and another button runs its bound
 * command before closing with false.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for SubtotalsDialog.xaml
    /// </summary>
    public partial class SubtotalsDialog
    {
        public SubtotalsDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        /// <summary>
        /// Runs the clicked button's command first, so its effect takes place before the dialog
        /// closes.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).Command.Execute(null);
            this.DialogResult = false;
        }

   }
}

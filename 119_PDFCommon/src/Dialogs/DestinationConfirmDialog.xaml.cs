/*
 * Code-behind for a confirm dialog. Its two buttons set DialogResult to true or false and close
 * the window, handing the choice back to whoever called ShowDialog.
 */
using QuareFen.Wpf.Dialogs;
using System.Windows;

namespace PDFCommon.Dialogs
{
    public partial class DestinationConfirmDialog : DialogWindow
    {
        public DestinationConfirmDialog()
        {
            this.InitializeComponent();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // WPF throws if DialogResult is set on a window that was not opened with ShowDialog.
            DialogResult = true;
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
    }
}

/*
 * Closes with a true result from the OK handler and a false result from the Cancel handler.
 */
namespace PDFApp.Dialogs
{
    public partial class DestinationConfirmDialog : MiraLor.DialogWindowBase
    {
        public DestinationConfirmDialog()
        {
            InitializeComponent();
        }

        private void ButtonOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}

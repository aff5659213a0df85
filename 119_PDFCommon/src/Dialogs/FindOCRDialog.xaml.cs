/*
 * Dialog offering to perform OCR: the perform button sets Result and DialogResult true, Cancel
 * sets both false.
 */
using System.Windows;
using QuareFen.Wpf.Dialogs;

namespace PDFCommon.Dialogs
{
    /// <summary>
    /// Interaction logic for FindOCRDialog.xaml.
    /// </summary>
    public partial class FindOCRDialog : DialogWindow
    {
        public FindOCRDialog()
        {
            InitializeComponent();
            Result = null;
        }

        private void PerformOCR_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            // Setting DialogResult closes a window shown with ShowDialog and makes ShowDialog
            // return this value.
            DialogResult = true;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = false;
            DialogResult = false;
        }
    }
}

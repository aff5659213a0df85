/*
 * Dialog asking whether to download OCR components: Download sets Result and DialogResult to true,
 * Cancel sets both to false.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Dialogs;

namespace PDFCommon.Dialogs
{
    /// <summary>
    /// Interaction logic for DownloadOCRComponentsDialog.xaml.
    /// </summary>
    public partial class DownloadOCRComponentsDialog : DialogWindow
    {
        public DownloadOCRComponentsDialog()
        {
            InitializeComponent();
            // Result stays null until one of the button handlers sets it.
            Result = null;
        }

        private void ButtonDownload_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            DialogResult = true;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = false;
            DialogResult = false;
        }
    }
}

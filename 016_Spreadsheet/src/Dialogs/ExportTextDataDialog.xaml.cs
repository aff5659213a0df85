/*
 * Code-behind for a text data export window: it builds the window from its markup and, on OK,
 * closes it with a true result.
 */
using System.Windows;
using MiraLor.Controls.Dialogs;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for ExportTextDataDialog.xaml
    /// </summary>
    public partial class ExportTextDataDialog : PreviewContentDialog
    {
        public ExportTextDataDialog()
        {
            InitializeComponent();
        }

        void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

/*
 * Window for the office suite promotion; its download button opens a web page.
 */
using MiraLor;
using System.Diagnostics;
using System.Windows;

namespace PDFEditorApp.Dialogs.OfficeSuitePromo
{
    public partial class OfficeSuitePromoDialog : TileWindow
    {
        public OfficeSuitePromoDialog()
        {
            InitializeComponent();
        }

        private void DownloadButtonOnClick(object sender, RoutedEventArgs args)
        {
            // UseShellExecute lets the shell open the URL in the default browser. This link
            // differs from the tip-of-the-day one only in its referrer value.
            Process.Start(new ProcessStartInfo
            {
                FileName = $"https://www.office-download.example/?referrer=pdfextrawin",
                UseShellExecute = true
            });
        }
    }
}

/*
 * Code-behind for the export-to-PDF settings control; it only loads its XAML and adds no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace WordApp
{
    /// <summary>
    /// Interaction logic for WordFileMenuExportToPDFSettings.xaml
    /// </summary>
    public partial class WordFileMenuExportToPDFSettings : UserControl
    {
        public WordFileMenuExportToPDFSettings()
        {
            InitializeComponent();
        }
    }
}

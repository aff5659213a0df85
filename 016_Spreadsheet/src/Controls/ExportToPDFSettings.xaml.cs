/*
 * Code-behind that only loads the control's XAML markup and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    public partial class ExportToPDFSettings : UserControl
    {
        public ExportToPDFSettings()
        {
            InitializeComponent();
        }
    }
}

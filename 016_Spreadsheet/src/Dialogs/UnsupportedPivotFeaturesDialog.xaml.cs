/*
 * Code-behind for a dialog window that only loads its XAML-defined content.
 */
using QuareFen.Wpf.Dialogs;

using System.Windows;

namespace Spreadsheet.Dialogs
{
    public partial class UnsupportedPivotFeaturesDialog : DialogWindow2
    {
        public UnsupportedPivotFeaturesDialog()
        {
            InitializeComponent();
        }
    }
}

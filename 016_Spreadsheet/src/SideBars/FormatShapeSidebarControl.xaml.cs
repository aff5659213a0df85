/*
 * Code-behind for the shape format sidebar; it does nothing beyond loading the markup from its
 * XAML.
 */
using System.Windows.Controls;
using ExcelLibInterop;
using OfficeSuite.Localization.Resources;

namespace Spreadsheet.SideBars
{
    /// <summary>
    /// Interaction logic for FormatShapeSidebarControl.xaml
    /// </summary>
    public partial class FormatShapeSidebarControl
    {
        public FormatShapeSidebarControl()
        {
            InitializeComponent();
        }
    }
}

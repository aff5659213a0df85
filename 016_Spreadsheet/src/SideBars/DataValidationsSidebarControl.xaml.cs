/*
 * Code-behind for the data validations sidebar; it only loads the markup from its XAML.
 */
using System.Windows.Controls;

namespace Spreadsheet.SideBars
{
    /// <summary>
    /// Interaction logic for DataValidationsSidebarControl.xaml
    /// </summary>
    public partial class DataValidationsSidebarControl : UserControl
    {
        public DataValidationsSidebarControl()
        {
            InitializeComponent();
        }
    }
}

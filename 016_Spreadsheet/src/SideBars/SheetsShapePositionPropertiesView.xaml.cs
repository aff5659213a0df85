/*
 * Code-behind for a user control that only initializes its XAML-defined content and adds no
 * behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.SideBars
{
    public partial class SheetsShapePositionPropertiesView : UserControl
    {
        public SheetsShapePositionPropertiesView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a highlight-cell-rules part that only loads its XAML and adds no logic of its
 * own.
 */
using ExcelLibInterop;
using QuareFen;
using Spreadsheet.ViewModels;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for HighLightCellRulesPart.xaml
    /// </summary>
    public partial class HighLightCellRulesPart : UserControl
    {        
        public HighLightCellRulesPart()
        {
            InitializeComponent();
        }
    }
}

using QuareFen;
using ExcelLibInterop;
using Spreadsheet.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for ExpressionRulePart.xaml
    /// </summary>
    public partial class ExpressionRulePart : UserControl
    {        
        /// <summary>
        /// Fields and behaviour for the expression rule come from the markup alone.
        /// </summary>
        public ExpressionRulePart()
        {
            InitializeComponent();
        }
    }
}

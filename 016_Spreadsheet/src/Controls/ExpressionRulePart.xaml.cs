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
        /// The browse buttons of the rule parts: the dialog that holds them lets the user pick the cells for the field
        /// that the parameter names (Arg1, Arg2, ConditionalFormula).
        /// </summary>
        public static readonly System.Windows.Input.RoutedCommand BrowseForReferenceCommand = new System.Windows.Input.RoutedCommand(nameof(BrowseForReferenceCommand), typeof(ExpressionRulePart));

        /// <summary>
        /// Fields and behaviour for the expression rule come from the markup alone.
        /// </summary>
        public ExpressionRulePart()
        {
            InitializeComponent();
        }
    }
}

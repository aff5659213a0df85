using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Views
{
    /// <summary>
    /// The functions whose names match the prefix typed in a formula box (the formula box view model's
    /// FilteredFunctionNames), under the box; its current one is the box's pick (Up, Down, Tab), and a double click
    /// puts it in the box.
    /// </summary>
    public class FunctionsPopup : Popup
    {
        public FunctionsPopup()
        {
            var list = new ListBox
            {
                IsSynchronizedWithCurrentItem = true,
                DisplayMemberPath = nameof(FunctionUIData.Name),
                Focusable = false,
                MaxHeight = 200
            };
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FilteredFunctionNames.View") { Source = ViewModelsFactory.FormulaBoxViewModel });
            list.MouseDoubleClick += (sender, e) =>
            {
                if (list.SelectedItem is FunctionUIData function && PlacementTarget is FormulaBoxBase box)
                {
                    box.SelectedFunction = function.Name;
                }
            };
            Child = list;
        }
    }

    /// <summary>
    /// The description of the function whose arguments are being typed in a formula box, under the box.
    /// </summary>
    public class FunctionArgsPopup : Popup
    {
        private readonly TextBlock description = new TextBlock { Margin = new Thickness(4, 2, 4, 2) };

        public FunctionArgsPopup()
        {
            Child = new Border { Child = description, Background = SystemColors.InfoBrush, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1) };
        }

        /// <summary>The engine's description of the function (ExcelLib.GetFunctionDescription).</summary>
        public string FunctionsDescriptor
        {
            get => description.Text;
            set => description.Text = value;
        }
    }
}

using System.Collections.Generic;
using System.Windows.Media;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The values of a cell's validation list, as the in-cell editor's drop-down offers them: each value's text, its
    /// position in the list (by which the engine gives its data value) and the colours that the rule gives it.
    /// </summary>
    internal class ValidationInplaceListViewModel
    {
        public ValidationInplaceListViewModel(CellAddress cell)
        {
            List<ColoredListValue> values = ExcelLib.GetDataValidationListValues(cell);
            for (int i = 0; i < values.Count; i++)
            {
                ValidationItems.Add(new ValidationInplaceListItem
                {
                    DisplayValue = values[i].Value,
                    DataValueIndex = i,
                    Background = values[i].HasBackground ? ToBrush(values[i].Background) : Brushes.Transparent,
                    Foreground = values[i].HasForeground ? ToBrush(values[i].Foreground) : null
                });
            }
        }

        public List<ValidationInplaceListItem> ValidationItems { get; } = new List<ValidationInplaceListItem>();

        /// <summary>The engine's colours are ARGB values, alpha in the top byte.</summary>
        private static SolidColorBrush ToBrush(uint color)
        {
            return new SolidColorBrush(Color.FromArgb((byte)(color >> 24), (byte)(color >> 16), (byte)(color >> 8), (byte)color));
        }
    }
}

/*
 * One entry of an in-place validation list: its display text, data value index and colors, and
 * whether a foreground is set.
 */
using System.Windows.Media;

namespace Spreadsheet.ViewModels
{
    internal class ValidationInplaceListItem
    {
        public string DisplayValue { get; set; }
        public int DataValueIndex { get; set; }

        public SolidColorBrush Background { get; set; } = Brushes.Transparent;
        public SolidColorBrush Foreground { get; set; }
        public bool HasForeground => Foreground != null;
    }
}

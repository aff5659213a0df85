using System.Windows;
using ExcelLibInterop;

namespace Spreadsheet.Utils
{
    /// <summary>
    /// The engine's geometry in WPF's types: where a range stands on the sheet's view.
    /// </summary>
    public static class ExcelLibInterface
    {
        /// <summary>The range's box on the sheet's view; Rect.Empty where the engine cannot place it.</summary>
        public static Rect GetRangeCooridantes(ExcelRange range)
        {
            return ExcelLib.GetRangeCoordinates(range, out double left, out double top, out double width, out double height)
                ? new Rect(left, top, width, height)
                : Rect.Empty;
        }

        /// <summary>The selection's box on the sheet's view; Rect.Empty where the engine cannot place it.</summary>
        public static Rect SelectionBoundingBox
        {
            get
            {
                return ExcelLib.GetSelectionBoundingBox(out double left, out double top, out double width, out double height)
                    ? new Rect(left, top, width, height)
                    : Rect.Empty;
            }
        }

        /// <summary>The active cell's box on the sheet's view; Rect.Empty where the engine gives none for it alone.</summary>
        public static Rect ActiveCellBoundingBox
        {
            get
            {
                return ExcelLib.GetActiveCellBoundingBox(out double left, out double top, out double width, out double height)
                    ? new Rect(left, top, width, height)
                    : Rect.Empty;
            }
        }
    }
}

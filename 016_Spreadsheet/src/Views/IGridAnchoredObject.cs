using ExcelLibInterop;
using System.Windows;
using Point = System.Windows.Point;

namespace Spreadsheet.Views
{
    /// <summary>
    /// An object shown over the sheet and anchored to a range of it (a tooltip, a drop-down, a smart tag): the range and
    /// the side it stands on, its offset and size before the zoom, and the anchor point and size that the view
    /// calculates with the zoom.
    /// </summary>
    internal interface IGridAnchoredObject
    {
        Point NonScaledOffset { get; set; }

        Size NonScaledSize { get; set; }

        ExcelRange Range { get; set; }

        AnchorSide Side { get; set; }

        bool SizeToRange { get; set; }

        bool IsZoomAware { get; set; }

        Rect ContentRect { get; set; }

        string SheetName { get; set; }

        bool IsObjectVisible { get; set; }

        void Open();

        void SetCalculatedAnchorPoint(Point point);

        void SetCalculatedSize(ref int width, ref int height);
    }
}

using System.Windows;
using System.Windows.Controls;
using ExcelLibInterop;
using Spreadsheet.Utils;
using Point = System.Windows.Point;

namespace Spreadsheet.Views
{
    /// <summary>
    /// A control that stands over the sheet view's grid, anchored to a range (a drop-down button, a smart tag): the view
    /// computes where the range lies and hands the point and size in; the control stands there on the overlay's canvas.
    /// </summary>
    public abstract class GridControl : UserControl, IGridAnchoredObject
    {
        internal GridControl(ExcelRange range, AnchorSide side, Point nonScaledOffset)
        {
            Range = range;
            Side = side;
            NonScaledOffset = nonScaledOffset;
        }

        public Point NonScaledOffset { get; set; }

        public Size NonScaledSize { get; set; }

        public ExcelRange Range { get; set; }

        public AnchorSide Side { get; set; }

        public bool SizeToRange { get; set; }

        public bool IsZoomAware { get; set; }

        Rect IGridAnchoredObject.ContentRect { get; set; }

        public string SheetName { get; set; }

        public bool IsObjectVisible
        {
            get => Visibility == Visibility.Visible;
            set => Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        public void Open()
        {
            DoOpen();
        }

        public void SetCalculatedAnchorPoint(Point point)
        {
            Point anchor = AdjustAnchorPoint(point);
            Canvas.SetLeft(this, anchor.X);
            Canvas.SetTop(this, anchor.Y);
        }

        public void SetCalculatedSize(ref int width, ref int height)
        {
            DoSetCalculatedSize(ref width, ref height);
        }

        /// <summary>
        /// Where the control stands for the given anchor point; by default the point itself.
        /// </summary>
        protected virtual Point AdjustAnchorPoint(Point point)
        {
            return point;
        }

        protected abstract void DoOpen();

        protected virtual void DoSetCalculatedSize(ref int width, ref int height)
        {
            Width = width;
            Height = height;
        }
    }

    internal static class ExcelRangeExtensions
    {
        /// <summary>
        /// The range's box on the sheet's view; Rect.Empty where the engine cannot place it.
        /// </summary>
        public static Rect ToScreenRect(this ExcelRange range)
        {
            return ExcelLibInterface.GetRangeCooridantes(range);
        }
    }
}

/*
 * A WPF tooltip placed at a point relative to a target element, which also acts as a grid-anchored
 * object. Offset, range and side are passed to an inner GridAnchoredObject. Visibility maps onto
 * the tooltip's IsOpen. The size, content-rectangle and zoom members return fixed empty or false
 * values, and their setters throw. A calculated anchor point becomes the tooltip's horizontal and
 * vertical offsets.
 */
using ExcelLibInterop;
using System;

using System.Windows;
using System.Windows.Controls;
using Point = System.Windows.Point;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Represents a tooltip that is anchored to a range of the spreadsheet.
    /// </summary>
    internal class GridTooltip : ToolTip, IGridAnchoredObject
    {
        /// <summary>
        /// Only NonScaledOffset, Range and Side are stored here; every other interface member is
        /// handled in this class.
        /// </summary>
        private GridAnchoredObject _impl = new GridAnchoredObject();

        internal GridTooltip(UIElement placement_target, ExcelRange range, AnchorSide side, Point nonScaledOffset)
        {
            // These setters write into _impl, so the field initializer must already have created
            // it, and it has by the time the constructor body runs.
            Range = range;
            Side = side;
            NonScaledOffset = nonScaledOffset;
			   // With RelativePoint placement, HorizontalOffset and VerticalOffset are measured
			   // from the PlacementTarget's upper-left corner, which is what
			   // SetCalculatedAnchorPoint sets.
			   base.Placement = System.Windows.Controls.Primitives.PlacementMode.RelativePoint;
            base.PlacementTarget = placement_target;
    }

        public Point NonScaledOffset
        {
            get
            {
                return _impl.NonScaledOffset;
            }

            set
            {
                _impl.NonScaledOffset = value;
            }
        }

        public ExcelRange Range
        {
            get
            {
                return _impl.Range;
            }

            set
            {
                _impl.Range = value;
            }
        }

        public AnchorSide Side
        {
            get
            {
                return _impl.Side;
            }

            set
            {
                _impl.Side = value;
            }
        }

        /// <summary>
        /// Stub.
        /// </summary>
        bool IGridAnchoredObject.SizeToRange { get; set; }

        string IGridAnchoredObject.SheetName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the anchored object is visible.
        /// </summary>
        bool IGridAnchoredObject.IsObjectVisible
        {
            get
            {
                return base.IsOpen;
            }

            set
            {
                // IsOpen is assigned only when the value changes, so repeated requests for the
                // same state leave the tooltip alone.
                if (value != base.IsOpen)
                {
                    base.IsOpen = value;
                }
            }
        }

        public Rect ContentRect
        {
            get
            {
                // An empty rectangle at the origin is reported, and any attempt to set one throws.
                return new Rect(0, 0, 0, 0);
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        public Size NonScaledSize
        {
            get
            {
                // The tooltip always reports a zero size; its real size comes from WPF layout.
                return new Size(0, 0);
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        public bool IsZoomAware
        {
            get
            {
                // Zoom is never applied to this object, and trying to enable it throws.
                return false;
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Sets the location of the anchor point using calculated values used to draw the object with the zoom factor included.
        /// </summary>
        /// <param name="point">Anchor point in sheet coordinates.</param>
        public void SetCalculatedAnchorPoint(Point point)
        {
            HorizontalOffset = point.X + 1;
            // The point becomes the offset from the placement target. For example, (40, 12) places
            // the tooltip 40 right and 12 down from the target's top-left.
            HorizontalOffset = point.X;
            VerticalOffset = point.Y;
        }

        public void Open()
        {
        }

        public void SetCalculatedSize(ref int width, ref int height)
        {
            throw new NotSupportedException();
        }

    }
}

/*
 * Holds the plain state of a grid-anchored object in auto-properties, so a control such as
 * GridTooltip can pass its offset, range and side to it. Visibility, the calculated anchor point
 * and the calculated size are not supported and throw NotSupportedException, and Open does
 * nothing.
 */
using ExcelLibInterop;
using System;
using System.Windows;
using Point = System.Windows.Point;

namespace Spreadsheet.Views
{
    internal class GridAnchoredObject : IGridAnchoredObject
    {
        public Point NonScaledOffset { get; set; }

        public Size NonScaledSize { get; set; }

        public ExcelRange Range { get; set; }

        public AnchorSide Side { get; set; }

        public bool SizeToRange { get; set; }

        public bool IsZoomAware { get; set; }

        public Rect ContentRect { get; set; }

        public string SheetName { get; set; }

        /// <summary>
        /// Both reading and writing throw, so an owner must supply visibility itself.
        /// </summary>
        public bool IsObjectVisible
        {
            get
            {
                throw new NotSupportedException();
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        public void Open()
        {
        }

        public void SetCalculatedAnchorPoint(System.Windows.Point point)
        {
            throw new NotSupportedException();
        }

        public void SetCalculatedSize(ref int width, ref int height)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Draws a page-break line and lets the user drag it along the sheet, then moves the break when the
 * mouse button is released. setup must run first. It fixes the line's orientation and span,
 * records the starting cell, captures the mouse and prepares ExcelView for scrolling. Each mouse
 * move then snaps the pointer to the grid through ExcelLib, moves the line and updates the target
 * row or column, and passes the move on to the view's scroller. Losing capture hides the control.
 */
using ExcelLibInterop;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Point = System.Windows.Point;

namespace Spreadsheet.Views
{
    public class PageBreakMover : Control
    {
        /// <summary>
        /// This is the width of the drawn line. Positions are moved back by half of it, so a
        /// startPos of 100 puts the line at 98.5.
        /// </summary>
        double penSize = 3;

        internal ExcelView ExcelView { get; set; }
        Point p1;
        Point p2;
        /// <summary>
        /// Holds the column index for a vertical line and the row index otherwise. It starts at the
        /// start cell and follows the snapped pointer.
        /// </summary>
        int row_col;
        bool isVertical;
        Pen pen;
        CellAddress startCell;

        /// <summary>
        /// These are inclusive bounds on row_col. Outside them the line is not drawn and the break
        /// is not moved.
        /// </summary>
        internal int MinRC { get; set; }
        internal int MaxRC { get; set; }

        /// <summary>
        /// minPos and maxPos give the line's extent along its length, and startPos gives its
        /// position across. ExcelView must already be set, because the last step calls it.
        /// </summary>
        internal void setup(
            Point startMousePoint,
            bool vertical,
            CellAddress a_startCell,
            double minPos,
            double maxPos,
            double startPos)
        {
            isVertical = vertical;
            p1 = new Point();
            p2 = new Point();
            
            if (isVertical)
            {
                p1.X = p2.X = startPos - penSize / 2;
                p1.Y = minPos;
                p2.Y = maxPos;
            }
            else
            {
                p1.Y = p2.Y = startPos - penSize / 2;
                p1.X = minPos;
                p2.X = maxPos;
            }

            // The pen takes the BorderBrush in effect now. Until setup runs the pen is null, which
            // keeps OnRender from drawing.
            pen = new Pen(BorderBrush, penSize);
            
            row_col = isVertical ? a_startCell.Col : a_startCell.Row;
            startCell = a_startCell;
            // Capture sends moves and the button release here even when the pointer is outside the
            // control.
            Mouse.Capture(this);
            this.ExcelView.PrepareForScrolling(startMousePoint);
        }

        static PageBreakMover()
        {
            // Makes WPF look up the default template under this type rather than under Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PageBreakMover), new FrameworkPropertyMetadata(typeof(PageBreakMover)));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (MinRC <= row_col && row_col <= MaxRC && pen != null)
                drawingContext.DrawLine(pen, p1, p2);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point p = e.GetPosition(this);
            ExcelLibInterop.Point elP;
            elP.X = (int)p.X;
            elP.Y = (int)p.Y;

            CellAddress pbca = new CellAddress();
            // Snapping is requested only along the dragged axis. When snapToGrid returns false,
            // the line and the target stay where they were.
            if (ExcelLib.baseView.snapToGrid(ref elP, pbca, isVertical, !isVertical))
            {
                if (isVertical)
                {
                    p1.X = p2.X = elP.X - penSize / 2;
                    row_col = pbca.Col;
                }
                else
                {
                    p1.Y = p2.Y = elP.Y - penSize / 2;
                    row_col = pbca.Row;
                }
                this.InvalidateVisual();
            }

            base.OnMouseMove(e);
            // The view scrolls along with the pointer only while this control still holds the
            // capture.
            if (Mouse.Captured == this)
                this.ExcelView.TimeScroller_MouseMove(this.ExcelView, e);
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            // Any loss of capture hides the control, whether the button was released or another
            // element took the capture.
            Visibility = Visibility.Hidden;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Releasing capture first hides the control through OnLostMouseCapture. The break is
            // moved only when the target lies within MinRC..MaxRC and differs from the start.
            Mouse.Capture(null);
            if (MinRC <= row_col && row_col <= MaxRC &&
                ((isVertical && row_col != startCell.Col) ||
                (!isVertical && row_col != startCell.Row)))
            {
                ExcelLib.MovePageBreak(isVertical, startCell, row_col);
            }
            base.OnMouseLeftButtonUp(e);
        }
    }
}

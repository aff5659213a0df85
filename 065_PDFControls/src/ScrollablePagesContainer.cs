/*
 * Adds drag gestures to the pages container. With touch scrolling off, a left press on a page
 * starts an objects-selection drag handler. With it on, a press the base class leaves unhandled
 * starts drag scrolling, where each mouse move scrolls by the pointer's movement. Mouse capture
 * holds the gesture together, and losing capture clears Scrolling.
 */
using System.Windows;
using System.Windows.Input;

namespace PDF.Controls
{
    using Point = System.Windows.Point;
    public class ScrollablePagesContainer : PagesContainer
    {
        public bool IsTouchScrollEnabled { get; set; }

        private bool Scrolling { get; set; }

        private Point mLastPoint;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (!IsTouchScrollEnabled && StartPageObjectsSelection(e.GetPosition(this)))
            {
                CaptureMouse();
                e.Handled = true;
                return;
            }

            base.OnMouseLeftButtonDown(e);

            if (e.Handled)
            {
                return;
            }

            if (IsTouchScrollEnabled)
            {
                mLastPoint = e.GetPosition(this);
                Focus();
                Scrolling = true;
                CaptureMouse();
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (e.Handled)
            {
                return;
            }

            if (Scrolling)
            {
                Point newPoint = e.GetPosition(this);
                // The offsets are last minus new, so the content follows the pointer: dragging
                // down by 30 gives dy = -30.
                double dx = mLastPoint.X - newPoint.X;
                double dy = mLastPoint.Y - newPoint.Y;

                // In page scroll mode the move is clamped to the current row. With row offset
                // 1000, row height 800, VerticalOffset 1050 and a viewport 600 high, dy = -100
                // becomes -50, so the top stops at the row start.
                if (base.PageScrollMode == PageScrollMode.Enabled)
                {
                    int pageRow = CalcCurrentRow();
                    double rowOffset = RowOffset(pageRow);
                    double rowHeight = RowHeight(pageRow);

                    if (VerticalOffset + dy < rowOffset)
                    {
                        dy = rowOffset - VerticalOffset;
                    }

                    if (VerticalOffset + ViewportHeight + dy > rowOffset + rowHeight)
                    {
                        dy = rowOffset + rowHeight - VerticalOffset - ViewportHeight;
                    }
                }

                ScrollWith(dx, dy);
                mLastPoint = newPoint;
                e.Handled = true;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (Scrolling)
            {
                // Releasing capture raises OnLostMouseCapture, which is where Scrolling is reset.
                ReleaseMouseCapture();
                e.Handled = true;
            }
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            Scrolling = false;
        }

        /// <summary>
        /// Returns true only when no drag handler is active, a PagePresentationView lies under the
        /// point, and its new handler accepts the start point translated into that view's
        /// coordinates.
        /// </summary>
        private bool StartPageObjectsSelection(Point pt)
        {
            if (DragHandler != null)
            {
                return false;
            }

            if (!GetPageByPoint(pt, out int pageNo))
            {
                return false;
            }

            if (GetPageView(pageNo) is not PagePresentationView pageView)
            {
                return false;
            }

            var dragHandler = pageView.CreateObjectsSelectionDragHandleer();

            if (dragHandler is not null && dragHandler.DragStart(pageView, TranslatePoint(pt, pageView)))
            {
                Focus();
                DragHandler = dragHandler;
                return true;
            }

            return false;
        }
    }
}

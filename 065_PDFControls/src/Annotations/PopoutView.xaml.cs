/*
 * Code-behind for the popup panel that shows a markup annotation's title, date, contents and
 * colour, all read through MarkupView, which must be set before use. The panel can be moved or
 * resized with the mouse. A press classifies the point as body (move) or a 4-pixel border band
 * (resize edges) and captures the mouse. Each move then adds the pointer delta to the page view's
 * PopoutRect. Losing capture clears the dragging flags, which ends the drag, and taps, holds and
 * manipulations are consumed here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PDF.Controls.Annotations
{
    using Point = System.Windows.Point;
    using Rect = System.Windows.Rect;
    public partial class PopoutView : UserControl
    {
        /// <summary>
        /// True while input comes from a stylus; the cursor is then left untouched.
        /// </summary>
        private bool mIgnoreQueryCursor;

        public bool IsDragging
        {
            get { return DraggingFlags != DraggingFlags.Empty; }
        }

        /// <summary>
        /// Current drag mode; Empty when idle.
        /// </summary>
        protected DraggingFlags DraggingFlags { get; set; }

        /// <summary>
        /// Last pointer position in MarkupView coordinates; it is updated on each move, so each
        /// delta is incremental.
        /// </summary>
        private Point StartPoint { get; set; }

        public PopoutView()
        {
            InitializeComponent();
            DraggingFlags = DraggingFlags.Empty; 
        }

        internal MarkupAnnotationView MarkupView { get; set; }

        #region Properties

        /// <summary>
        /// Resolves the linked popup by its id on the page. Gives null when there is no annotation,
        /// the id is invalid, or the found annotation is not a popup.
        /// </summary>
        internal PDF.PopupAnnotation PopoutAnnotation
        {
            get
            {
                if (MarkupView.Annotation == null)
                    return null;

                var id = (MarkupView.Annotation as PDF.MarkupAnnotation).Popup;
                if (!id.IsValid())
                    return null;

                var annotation = MarkupView.PagePresentationView.Page.AnnotationWithId(id) as PDF.PopupAnnotation;

                return annotation;
            }
        }

        public string AnnotationTitle
        {
            get { return MarkupView.Title; }
        }

        public string AnnotationModificationDate
        {
            get { return MarkupView.Date; }
        }

        public string AnnotationContents
        {
            get { return MarkupView.AnnotationContents; }
            set { MarkupView.AnnotationContents = value; }
        }

        public System.Windows.Media.Color? AnnotationColor
        {
            get { return MarkupView.Color; }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Closes through the page view rather than hiding itself.
        /// </summary>
        private void OnClose(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            MarkupView.PagePresentationView.ClosePopout();
        }

        #endregion

        #region Event handlers

        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            base.OnQueryCursor(e);
            if (e.Handled)
            {
                return;
            }
            if (mIgnoreQueryCursor)
            {
                return;
            }
            // While captured, the mode fixed at mouse down is kept, so the cursor stays the same
            // as the pointer leaves the border band.
            var draggingFlags = DraggingFlags;
            if (!IsMouseCaptured)
            {
                draggingFlags = GetDraggingFlags(e);
            }
            switch (draggingFlags)
            {
                case DraggingFlags.ResizeTop:
                case DraggingFlags.ResizeBottom:
                    e.Cursor = Cursors.SizeNS;
                    break;
                case DraggingFlags.ResizeLeft:
                case DraggingFlags.ResizeRight:
                    e.Cursor = Cursors.SizeWE;
                    break;
                // Diagonal cursors are swapped in right-to-left layout because horizontal
                // direction is mirrored.
                case DraggingFlags.ResizeTopLeft:
                case DraggingFlags.ResizeBottomRight:
                    if (FlowDirection == FlowDirection.RightToLeft)
                    {
                        e.Cursor = Cursors.SizeNESW;
                    }
                    else
                    {
                        e.Cursor = Cursors.SizeNWSE;
                    }
                    break;
                case DraggingFlags.ResizeTopRight:
                case DraggingFlags.ResizeBottomLeft:
                    if (FlowDirection == FlowDirection.RightToLeft)
                    {
                        e.Cursor = Cursors.SizeNWSE;
                    }
                    else
                    {
                        e.Cursor = Cursors.SizeNESW;
                    }
                    break;
                case DraggingFlags.Move:
                    e.Cursor = Cursors.SizeAll;
                    break;
            }
            // Flags that match no case leave the cursor unset but still mark the event handled.
            e.Handled = true;
        }

        /// <summary>
        /// Points more than 4 pixels inside every edge mean Move; otherwise each edge the point
        /// lies beyond adds its resize flag. In a 200×100 panel the band is Rect(4,4,192,92), so
        /// (2,50) gives ResizeLeft and (198,98) gives ResizeBottom|ResizeRight.
        /// </summary>
        private DraggingFlags GetDraggingFlags(MouseEventArgs e)
        {
            var position = e.GetPosition(this);
            var margin = new Rect(RenderSize);
            margin.Inflate(-4, -4);
            if (margin.Contains(position))
            {
                return DraggingFlags.Move;
            }

            var flags = DraggingFlags.Empty;
            if (position.Y < margin.Top)
            {
                flags |= DraggingFlags.ResizeTop;
            }
            if (position.Y > margin.Bottom)
            {
                flags |= DraggingFlags.ResizeBottom;
            }
            if (position.X < margin.Left)
            {
                flags |= DraggingFlags.ResizeLeft;
            }
            if (position.X > margin.Right)
            {
                flags |= DraggingFlags.ResizeRight;
            }
            return flags;
        }

        /// <summary>
        /// A drag starts only if capture succeeds; otherwise the mode is reset and the press goes
        /// on to the base class.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
            DraggingFlags = GetDraggingFlags(e);
            if (IsDragging)
            {
                StartPoint = e.GetPosition(MarkupView);
                CaptureMouse();
                if (IsMouseCaptured)
                    return;

                DraggingFlags = DraggingFlags.Empty;
            }
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Releasing capture raises LostMouseCapture, whose handler clears the drag mode.
            ReleaseMouseCapture();
            base.OnMouseUp(e);
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            DraggingFlags = DraggingFlags.Empty;
            base.OnLostMouseCapture(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            mIgnoreQueryCursor = e.StylusDevice != null;
            if (IsDragging)
            {
                var position = e.GetPosition(MarkupView);
                var dx = position.X - StartPoint.X;
                var dy = position.Y - StartPoint.Y;
                StartPoint = position;
                e.Handled = true;

                var rect = MarkupView.PagePresentationView.PopoutRect;
                var left = rect.Left;
                // Each edge whose resize flag is set shifts by the delta.
                if ((DraggingFlags & DraggingFlags.ResizeLeft) != 0)
                {
                    left += dx;
                }
                var right = rect.Right;
                if ((DraggingFlags & DraggingFlags.ResizeRight) != 0)
                {
                    right += dx;
                }
                var top = rect.Top;
                if ((DraggingFlags & DraggingFlags.ResizeTop) != 0)
                {
                    top += dy;
                }
                var bottom = rect.Bottom;
                if ((DraggingFlags & DraggingFlags.ResizeBottom) != 0)
                {
                    bottom += dy;
                }
                var width = right - left;
                var height = bottom - top;
                // A resize below MinWidth or MinHeight restores that axis's original position and
                // size, so the edge stops instead of inverting. With MinWidth 100, dragging a
                // 102-wide panel 5 pixels in from the left keeps width 102 and left unchanged.
                if (DraggingFlags != DraggingFlags.Move)
                {
                    if (width < MinWidth)
                    {
                        width = rect.Width;
                        left = rect.Left;
                    }

                    if (height < MinHeight)
                    {
                        height = rect.Height;
                        top = rect.Top;
                    }
                }
                MarkupView.PagePresentationView.PopoutRect = new Rect(left, top, width, height);
                return;
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Tap and hold gestures are marked handled so they are not routed further.
        /// </summary>
        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            base.OnStylusSystemGesture(e);

            switch (e.SystemGesture)
            {
                case SystemGesture.Tap:
                case SystemGesture.HoldEnter:
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Manipulations the base leaves unhandled are cancelled, so touch input is promoted to
        /// mouse events and reaches the drag code.
        /// </summary>
        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            base.OnManipulationStarting(e);
            if (e.Handled)
            {
                return;
            }
            e.Cancel();
            e.Handled = true;
        }
        #endregion
   }
}

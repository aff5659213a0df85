/*
 * Lets the user draw a rectangle over a DocumentView and turns it into a signature form field
 * widget. Mouse and touch run the same sequence. InsertRect starts a drag at the pressed point if
 * DocumentView allows insertion there, ExtendRect resizes the preview Rect as the pointer moves,
 * and CreateWidget inserts a SignatureFormField and gives it the drawn bounds. A mouse drag ends
 * when capture is lost and a touch drag ends when the manipulation completes. The Dragging flag
 * links these handlers and makes sure each drag creates at most one widget.
 */
using PDF;
using PDF.Controls;
using PDF.Controls.Annotations;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFApp.Controls
{
    public partial class InsertSignatureWidgetHandler : UserControl
    {
        /// <summary>
        /// Private so that instances come from Create with DocumentView set. Manipulation is
        /// enabled so touch drags arrive as manipulation events.
        /// </summary>
        private InsertSignatureWidgetHandler()
        {
            InitializeComponent();

            IsManipulationEnabled = true;
        }

        public static InsertSignatureWidgetHandler Create(DocumentView documentView)
        {
            return new InsertSignatureWidgetHandler() { DocumentView = documentView };
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            e.Handled = true;

            // Capture is taken only when a drag actually started, so moves outside the control
            // still extend the rectangle.
            if (InsertRect(e.GetPosition(this)))
            {
                CaptureMouse();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (Dragging)
            {
                ExtendRect(e.GetPosition(this));
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            e.Handled = true;

            // Releasing capture raises LostMouseCapture, which creates the widget. Capture lost
            // for any other reason also finishes the drag there.
            ReleaseMouseCapture();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);

            if (Dragging)
            {
                CreateWidget();
            }
        }

        /// <summary>
        /// Default cursor in read-only mode. A cross while dragging or over a point where insertion
        /// is allowed. A no-entry cursor everywhere else.
        /// </summary>
        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            if (DocumentView.IsReadOnly)
            {
                base.OnQueryCursor(e);
            }
            else if (Dragging)
            {
                e.Cursor = Cursors.Cross;
                e.Handled = true;
            }
            else if (DocumentView.CanInsertObjectAtPoint(e.GetPosition(DocumentView)))
            {
                e.Cursor = Cursors.Cross;
                e.Handled = true;
            }
            else
            {
                e.Cursor = Cursors.No;
                e.Handled = true;
            }
        }

        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            base.OnManipulationStarting(e);

            // Tracks translation only, and positions are reported relative to this control, the
            // same coordinates that InsertRect and ExtendRect use.
            e.Mode = ManipulationModes.Translate;
            e.Handled = true;
            e.ManipulationContainer = this;
        }

        protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
        {
            e.Handled = true;
            base.OnManipulationStarted(e);

            InsertRect(e.ManipulationOrigin);
        }

        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            e.Handled = true;

            // Inertial deltas come after the finger lifts; completing on the first one ends the
            // drag there instead of letting the rectangle keep growing.
            if (e.IsInertial)
            {
                e.Complete();
            }
            else
            {
                base.OnManipulationDelta(e);

                if (Dragging)
                {
                    // Adds the cumulative translation to the start point: a start of (100, 50)
                    // with a translation of (40, -10) puts the corner at (140, 40).
                    var location = StartPoint;
                    location += e.CumulativeManipulation.Translation;
                    ExtendRect(location);
                }
            }
        }

        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            e.Handled = true;
            base.OnManipulationCompleted(e);

            if (Dragging)
            {
                CreateWidget();
            }
        }

        /// <summary>
        /// Returns false and changes no state when DocumentView refuses insertion at the point.
        /// Otherwise it records StartPoint, sets Dragging and shows a zero-size rectangle there.
        /// </summary>
        bool InsertRect(Point pt)
        {
            if (!DocumentView.CanInsertObjectAtPoint(pt))
            {
                return false;
            }

            StartPoint = pt;
            Dragging = true;

            // The rectangle starts with zero size until the first ExtendRect call.
            Rect.Width = 0;
            Rect.Height = 0;
            Rect.Visibility = Visibility.Visible;
            Canvas.SetLeft(Rect, pt.X);
            Canvas.SetTop(Rect, pt.Y);

            return true;
        }

        void ExtendRect(Point pt)
        {
            CurrentPoint = pt;
            // Left and top take the smaller coordinates and the size is the absolute difference,
            // so dragging up or left also works. Start (100, 100) and current (60, 130) give left
            // 60, top 100, width 40, height 30.
            Canvas.SetLeft(Rect, Math.Min(StartPoint.X, CurrentPoint.X));
            Canvas.SetTop(Rect, Math.Min(StartPoint.Y, CurrentPoint.Y));
            Rect.Width = Math.Abs(StartPoint.X - CurrentPoint.X);
            Rect.Height = Math.Abs(StartPoint.Y - CurrentPoint.Y);
        }

        void CreateWidget()
        {
            // Cleared first so a second finishing event cannot insert another widget, and so a
            // failed insert still ends the drag.
            Dragging = false;

            WidgetView widget = DocumentView.InsertWidget<SignatureFormField>(StartPoint);
            if (widget == null)
            {
                return;
            }

            widget.Focus();

            // The widget is inserted at StartPoint, then its rectangle is replaced by the preview
            // Rect's position and size, with each side at least 20. A click without movement gives
            // a 20 by 20 widget.
            var point = new Point(Canvas.GetLeft(Rect), Canvas.GetTop(Rect));
            var size = new Size(Rect.Width, Rect.Height);

            size.Width = Math.Max(size.Width, 20);
            size.Height = Math.Max(size.Height, 20);

            DocumentView.SetAnnotationRect(widget, new Rect(point, size));
        }

        public DocumentView DocumentView { get; private set; }
        protected bool Dragging { get; set; }

        public Point StartPoint { get; private set; }
        public Point CurrentPoint { get; private set; }
    }
}

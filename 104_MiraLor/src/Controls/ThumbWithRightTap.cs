/*
 * Provides a drag thumb that accepts both mouse drags and touch or stylus manipulation. It raises
 * the standard `Thumb` routed drag events and a parallel set of "absolute" events that carry
 * container-relative positions. A mouse drag starts at once on left button down and runs under
 * mouse capture. A manipulation drag starts only after the contact moves more than 10 units, and a
 * stylus right-tap cancels it. Both paths share the origin and previous-position fields.
 * `DragDelta` fires only when the main-window position changes, and the absolute events fire only
 * when the reported point changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MiraLor.Controls
{
    public class ThumbWithRightTap : Control
    {
        /// <summary>
        /// For `AbsoluteDragStarted` and `AbsoluteDrag`, x and y are positions. For
        /// `AbsoluteDragDelta`, they are the change since the last report. `AbsoluteDragCompleted`
        /// always passes 0, 0.
        /// </summary>
        public delegate void AbsoluteDragDelegate(object sender, double x, double y);

        private Cursor _prevCursor;
        private Point _startPoint;
        private Point _previousReportPoint; // For drag delta events I report them only if the x or the y changed

        /// <summary>
        /// Set on the first lookup that uses `RelativeContainer` and never cleared, so assigning a
        /// different container afterwards has no effect on later lookups.
        /// </summary>
        private IInputElement _canvasParent;

        /// <summary>
        /// True once the latest system gesture was Tap or RightTap, which makes every later
        /// manipulation delta cancel.
        /// </summary>
        private bool _seenTapGesture;
        /// <summary>
        /// True from `ManipulationStarting` until the manipulation completes or a right-tap cancels
        /// it.
        /// </summary>
        private bool _hasManipulation;

        /// <summary>
        /// Point inside this control where the press began. `DragDelta` offsets are measured from
        /// it, so they are cumulative: origin (5,5) and pointer (25,15) give a delta of (20,10).
        /// </summary>
        private Point _originThumbPoint;

        /// <summary>
        /// Last pointer position translated into main-window coordinates, used to suppress
        /// `DragDelta` events when nothing moved.
        /// </summary>
        private Point _previousScreenCoordPosition;
        private Point _originScreenCoordPosition;

        public ThumbWithRightTap()
        {
            // Without this flag WPF raises no manipulation events, and touch or stylus would never
            // start a drag.
            IsManipulationEnabled = true;
            IsDragging = false;
        }

        public event AbsoluteDragDelegate AbsoluteDragStarted;
        public event AbsoluteDragDelegate AbsoluteDragCompleted;
        public event AbsoluteDragDelegate AbsoluteDrag;
        public event AbsoluteDragDelegate AbsoluteDragDelta;


        /// <summary>
        /// Raised when a drag operation begins.  This is a routed event.
        /// </summary>
        public event DragStartedEventHandler DragStarted
        {
            add => AddHandler(Thumb.DragStartedEvent, value);
            remove => RemoveHandler(Thumb.DragStartedEvent, value);
        }

        /// <summary>
        /// Raised when the user moves the thumb with the mouse.  This is a routed event.
        /// </summary>
        public event DragDeltaEventHandler DragDelta
        {
            add => AddHandler(Thumb.DragDeltaEvent, value);
            remove => RemoveHandler(Thumb.DragDeltaEvent, value);
        }

        /// <summary>
        /// Occurs when a drag operation has ended, either because it has been cancelled
        /// or the user let go of the mouse button.  This is a routed event.
        /// </summary>
        public event DragCompletedEventHandler DragCompleted
        {
            add => AddHandler(Thumb.DragCompletedEvent, value);
            remove => RemoveHandler(Thumb.DragCompletedEvent, value);
        }

        public object RelativeContainer { get; set; } // Used to calculate absolute point of, for example, the shape editor.
        public bool IsDragging { get; private set; }


        /// <summary>
        /// A right-tap during a manipulation or drag ends it with a canceled `DragCompleted` and
        /// gives up stylus capture.
        /// </summary>
        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            // Any other gesture clears the flag, so only the most recent gesture counts.
            _seenTapGesture = (e.SystemGesture == SystemGesture.Tap) || (e.SystemGesture == SystemGesture.RightTap);

            if (e.SystemGesture == SystemGesture.RightTap)
            {
                if (_hasManipulation || IsDragging)
                {
                    CancelDrag();
                    if (IsStylusCaptured)
                    {
                        ReleaseStylusCapture();
                    }

                    _hasManipulation = false;
                }
            }
        }

        /// <summary>
        /// Resets drag state, limits the manipulation to translation relative to this control, and
        /// captures the stylus. The drag itself is not started here.
        /// </summary>
        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            CancelDrag();
            _seenTapGesture = false;
            IsDragging = false;

            e.Mode = ManipulationModes.Translate;
            e.ManipulationContainer = this;
            _hasManipulation = true;
            CaptureStylus();

            // The null check on `_prevCursor` keeps a repeated start from saving `Cursors.None` as
            // the cursor to restore. `OnMouseMove` restores the saved cursor.
            if (Cursor != null && _prevCursor == null)
            {
                _prevCursor = Cursor;
                Cursor = Cursors.None;
            }

            // Start points are recorded only for a single contact. With more contacts the fields
            // keep their earlier values and the event stays unhandled.
            if (e.Manipulators.Count() == 1)
            {
                IInputElement inputElement = GetCanvasParentOfShapeEditor(e.OriginalSource);
                Point point = e.Manipulators.First().GetPosition(inputElement);

                _startPoint = point;
                _previousReportPoint = _startPoint;
                _originThumbPoint = e.Manipulators.First().GetPosition(this);
                _originScreenCoordPosition = _previousScreenCoordPosition = TranslatePoint(_originThumbPoint, EldaNix.Current.MainWindow);

                e.Handled = true;
            }
        }

        /// <summary>
        /// Turns manipulation deltas into a drag once the contact has moved far enough, then
        /// reports movement.
        /// </summary>
        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            if (_seenTapGesture || !_hasManipulation)
            {
                e.Handled = true;
                e.Cancel();
                return;
            }

            // Inertia is not allowed to move the thumb: an inertial delta, or one with no
            // contacts, completes the manipulation at once.
            if (e.IsInertial || (e.Manipulators.Count() == 0))
            {
                e.Complete();
                e.Handled = true;
                return;
            }

            // Threshold is distance greater than 10: a move of (6,8) has length 10 and does not
            // start a drag, while (9,6), about 10.8, does.
            if (!IsDragging)
            {
                Vector diffVector = e.Manipulators.First().GetPosition(this) - _originThumbPoint;
                if (diffVector.Length > 10)
                {
                    // Reports the point recorded at `ManipulationStarting`, not the point where
                    // the threshold was crossed.
                    ReportDragStarted(_startPoint);
                    RaiseEvent(new DragStartedEventArgs(_originThumbPoint.X, _originThumbPoint.Y));
                    IsDragging = true;
                }
                else
                {
                    e.Handled = true;
                    return;
                }
            }

            if (IsDragging)
            {
                Point eventPoint = e.Manipulators.First().GetPosition(this);
                // Runs on every delta. The absolute events have their own change check in
                // `ReportDrag(Point)`.
                ReportDrag(e.Manipulators.First(), e.OriginalSource);

                Point screenCoordPoint = TranslatePoint(eventPoint, EldaNix.Current.MainWindow);

                if (screenCoordPoint != _previousScreenCoordPosition)
                {
                    _previousScreenCoordPosition = screenCoordPoint;
                    RaiseEvent(new DragDeltaEventArgs(eventPoint.X - _originThumbPoint.X, eventPoint.Y - _originThumbPoint.Y));
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Has an effect only while this control owns the manipulation. `OnManipulationDelta` still
        /// completes on the first inertial delta.
        /// </summary>
        protected override void OnManipulationInertiaStarting(ManipulationInertiaStartingEventArgs e)
        {
            if (_hasManipulation)
            {
                e.TranslationBehavior = new InertiaTranslationBehavior()
                {
                    DesiredDeceleration = 96 * 0.0001
                };

                e.Handled = true;
            }
        }

        /// <summary>
        /// On this path `DragCompleted` is raised before `AbsoluteDragCompleted`, which is the
        /// reverse of the mouse-up order.
        /// </summary>
        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            if (IsDragging)
            {
                IsDragging = false;

                RaiseEvent(new DragCompletedEventArgs(0, 0, false));
                ReportDragCompleted();
                e.Handled = true;
            }

            if (IsStylusCaptured)
            {
                ReleaseStylusCapture();
            }

            if (_hasManipulation)
            {
                if (e.IsInertial || (e.Manipulators.Count() == 0))
                {
                    e.Cancel();
                    e.Handled = true;
                    _hasManipulation = false;
                    return;
                }

                _hasManipulation = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// A mouse drag has no movement threshold: the drag starts and `DragStarted` fires on the
        /// press itself.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            CancelDrag();
            e.Handled = true;

            Focus();

            IInputElement inputElement = GetCanvasParentOfShapeEditor(e.Source);
            Point point = e.GetPosition(inputElement);

            ReportDragStarted(point);
            _originThumbPoint = e.GetPosition(this);
            _originScreenCoordPosition = _previousScreenCoordPosition = TranslatePoint(_originThumbPoint, EldaNix.Current.MainWindow);
            RaiseEvent(new DragStartedEventArgs(_originThumbPoint.X, _originThumbPoint.Y));
            // The handler removes itself when capture is lost. If capture is lost for any reason
            // other than button up, the drag ends as canceled.
            LostMouseCapture += ShapeEditorDrag_LostMouseCapture;
            CaptureMouse();

            IsDragging = true;
        }

        /// <summary>
        /// On a normal release this reports the release point, then `AbsoluteDragCompleted`, then a
        /// non-canceled `DragCompleted`.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (IsMouseCaptured && IsDragging)
            {
                // Cleared before `ReleaseMouseCapture`, so the `LostMouseCapture` handler that
                // release triggers only unsubscribes, and `CancelDrag` finds no drag to cancel.
                IsDragging = false;
                ReportDrag(e);
                ReportDragCompleted();
                RaiseEvent(new DragCompletedEventArgs(0, 0, false));
                ReleaseMouseCapture();
                e.Handled = true;
            }
            else
            {
                CancelDrag();
            }

            IsDragging = false;

            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// The first mouse move after a manipulation restores the cursor that
        /// `OnManipulationStarting` hid.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (_prevCursor != null)
            {
                Cursor = _prevCursor;
                _prevCursor = null;
            }

            if (IsMouseCaptured && IsDragging)
            {
                Point eventPoint = e.GetPosition(this);
                Point screenCoordPoint = TranslatePoint(eventPoint, EldaNix.Current.MainWindow);

                if (screenCoordPoint != _previousScreenCoordPosition)
                {
                    _previousScreenCoordPosition = screenCoordPoint;
                    RaiseEvent(new DragDeltaEventArgs(eventPoint.X - _originThumbPoint.X, eventPoint.Y - _originThumbPoint.Y));
                    e.Handled = true;

                }

                ReportDrag(e);
            }
            else
            {
                // Any drag in progress without mouse capture, including one started by
                // manipulation, is ended here as canceled.
                CancelDrag();
            }
        }

        /// <summary>
        /// The peer exists only in automation test mode. Returning null otherwise leaves the
        /// control without an automation peer.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (AppConfiguration.AutomationTestModeEnabled)
            {
                return new ThumbWithRightTapAutomationPeer(this);
            }
            
            return null;
        }


        /// <summary>
        /// Raises only the routed `DragCompleted` with canceled set to true.
        /// `AbsoluteDragCompleted` is not raised on cancel.
        /// </summary>
        private void CancelDrag()
        {
            if (IsDragging)
            {
                IsDragging = false;
                RaiseEvent(new DragCompletedEventArgs(0, 0, true));
            }
        }

        private void ShapeEditorDrag_LostMouseCapture(object sender, MouseEventArgs e)
        {
            LostMouseCapture -= ShapeEditorDrag_LostMouseCapture;
            CancelDrag();
        }

        /// <summary>
        /// The source argument is not used. The main window is returned whenever `AbsoluteDrag` has
        /// handlers or `RelativeContainer` is not an `IInputElement`. Otherwise the container is
        /// returned and cached.
        /// </summary>
        private IInputElement GetCanvasParentOfShapeEditor(object source)
        {
            if (AbsoluteDrag != null || RelativeContainer == null || !(RelativeContainer is IInputElement))
            {
                return Window.GetWindow(this);
            }

            if (_canvasParent != null)
            {
                return _canvasParent;
            }

            return _canvasParent = RelativeContainer as IInputElement;
        }

        /// <summary>
        /// Resets the dedupe point so the first `ReportDrag` is measured from the start point.
        /// </summary>
        private void ReportDragStarted(Point startPoint)
        {
            _startPoint = startPoint;
            _previousReportPoint = _startPoint;

            if (AbsoluteDragStarted != null)
            {
                AbsoluteDragStarted(this, _startPoint.X, _startPoint.Y);
            }
        }

        private void ReportDrag(MouseEventArgs e)
        {
            IInputElement inputElement = GetCanvasParentOfShapeEditor(e.Source);
            Point point = e.GetPosition(inputElement);
            ReportDrag(point);
        }

        private void ReportDrag(IManipulator manipulator, object source) // Overload to know what canvas from shape editor to use
        {
            IInputElement inputElement = GetCanvasParentOfShapeEditor(source);
            Point point = manipulator.GetPosition(inputElement);
            ReportDrag(point);
        }

        /// <summary>
        /// Fires only when the point differs from the last report. With last (10,10) and new
        /// (13,8), `AbsoluteDrag` gets (13,8) and `AbsoluteDragDelta` gets (3,-2).
        /// </summary>
        private void ReportDrag(Point newPoint)
        {
            if (newPoint != _previousReportPoint)
            {
                if (AbsoluteDrag != null)
                {
                    AbsoluteDrag(this, newPoint.X, newPoint.Y);
                }

                if (AbsoluteDragDelta != null)
                {
                    AbsoluteDragDelta(this, newPoint.X - _previousReportPoint.X, newPoint.Y - _previousReportPoint.Y);
                }

                _previousReportPoint = newPoint;
            }
        }

        private void ReportDragCompleted()
        {
            if (AbsoluteDragCompleted != null)
            {
                AbsoluteDragCompleted(this, 0, 0);
            }
        }
    }

    /// <summary>
    /// Exists only so UI automation sees a shifted bounding rectangle for the thumb.
    /// </summary>
    public class ThumbWithRightTapAutomationPeer : FrameworkElementAutomationPeer
    {
        public ThumbWithRightTapAutomationPeer(FrameworkElement owner) : base(owner)
        {

        }

        protected override Rect GetBoundingRectangleCore()
        {
            Rect rect = base.GetBoundingRectangleCore();

            //this offset in set in order to make the clickable point of the thumb approximatively on the cirlce of the thumb
            rect.Offset(-rect.Width / 2, -rect.Width / 2);
            // Width is used for both axes: a 20×20 rectangle at (100,100) moves to (90,90).
            return rect;
        }
    }
}

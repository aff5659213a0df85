/*
 * Adds middle-button auto-scrolling to a ScrollViewer. A middle press records a start point, sets
 * a scroll cursor, captures the mouse and starts a 10 ms DispatcherTimer. Mouse moves only update
 * the current point, and each timer tick scrolls by an amount based on how far that point is from
 * the start. A key press, the wheel, a left or right release, or a middle release that qualifies
 * all go through CancelScrolling, which stops the timer, restores the cursor and removes the
 * temporary handlers. Every handler checks scrollStarted to know whether a session is active.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Cursors = System.Windows.Input.Cursors;
using FrameworkElement = System.Windows.FrameworkElement;
using IInputElement = System.Windows.IInputElement;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseButton = System.Windows.Input.MouseButton;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using MouseButtonState = System.Windows.Input.MouseButtonState;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MouseWheelEventArgs = System.Windows.Input.MouseWheelEventArgs;
using Point = System.Windows.Point;
using PropertyChangedCallback = System.Windows.PropertyChangedCallback;
using ScrollViewer = System.Windows.Controls.ScrollViewer;

namespace MiraLor
{
    public class MiddleClickScrollViewerBehavior : Behavior<ScrollViewer>
    {
        private bool scrollStarted;
        /// <summary>
        /// This stays true from the middle press until the first mouse move. While it is true,
        /// releasing the middle button leaves scrolling running, so a plain click starts a session
        /// that the next click ends.
        /// </summary>
        private bool isDeferredMovingStarted;
        private Point startPosition;
        private Point currentPosition;
        /// <summary>
        /// Dead zone, in device-independent units, around the start point. Offsets inside it
        /// neither scroll nor change the direction cursor, and the acceleration factor is measured
        /// in multiples of this value.
        /// </summary>
        private double threshold = 50.0;
        private Cursor previousCursor;
        private bool previousForceCursor;
        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Acceleration factors up to this value are used unchanged; larger ones are multiplied by
        /// accelerationStep.
        /// </summary>
        private double boundaryAccelerationFactor = 2;
        private double accelerationStep = 2;
        /// <summary>
        /// Set by any button press during a session, so the next middle release ends the session
        /// even if the mouse never moved.
        /// </summary>
        private bool handleUp;
        /// <summary>
        /// Upper limit on the squared offset before it is multiplied by the acceleration factor.
        /// </summary>
        private uint maxSpeed = 10;

        /// <summary>
        /// Defaults to true, which limits scrolling and the cursor to the vertical axis.
        /// </summary>
        public static readonly DependencyProperty IsNorthSouthOnlyProperty =
            DependencyProperty.Register("IsNorthSouthOnly", typeof(bool), typeof(MiddleClickScrollViewerBehavior),
                new PropertyMetadata(true));

        public bool IsNorthSouthOnly
        {
            get => (bool)GetValue(IsNorthSouthOnlyProperty);
            set => SetValue(IsNorthSouthOnlyProperty, value);
        }

        /// <summary>
        /// No default value is given, so the property starts false and the behavior does nothing
        /// until it is set to true.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register(nameof(IsEnabled), typeof(bool), typeof(MiddleClickScrollViewerBehavior),
                new PropertyMetadata(OnIsEnabledChanged));

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // If IsEnabled was set before attaching, the change callback found AssociatedObject
            // null and did nothing, so the handler is added here.
            if (IsEnabled)
            {
                AssociatedObject.PreviewMouseDown += ScrollViewer_PreviewMouseDown;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.PreviewMouseDown -= ScrollViewer_PreviewMouseDown;

            // Ends an active session, so the mouse capture, the timer and the changed cursor do
            // not outlast the behavior.
            if (scrollStarted)
            {
                CancelScrolling();
            }
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MiddleClickScrollViewerBehavior behavior && behavior.AssociatedObject != null)
            {
                if ((bool)e.NewValue)
                {
                    behavior.AssociatedObject.PreviewMouseDown += behavior.ScrollViewer_PreviewMouseDown;
                }
                else
                {
                    behavior.AssociatedObject.PreviewMouseDown -= behavior.ScrollViewer_PreviewMouseDown;
                }
            }
        }

        private void ScrollViewer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A middle button release decides whether to do this or not, so if the scrolling is already
            // started, we should focus on that
            if (scrollStarted)
            {
                // The press is swallowed so content under the cursor ignores it, and handleUp
                // makes the middle release that follows end the session.
                e.Handled = true;
                handleUp = true;

                return;
            }

            if (e.ChangedButton == MouseButton.Middle)
            {
                if (e.ButtonState == MouseButtonState.Pressed)
                {
                    scrollStarted = true;
                    // The start and current points begin equal, so the first tick sees a zero
                    // offset and does not scroll.
                    startPosition = e.GetPosition(sender as IInputElement);
                    currentPosition = e.GetPosition(sender as IInputElement);
                    isDeferredMovingStarted = true;

                    // ForceCursor makes the ScrollViewer's cursor override its children's cursors
                    // for the whole session. Both old values are saved here so CancelScrolling can
                    // restore them.
                    previousForceCursor = AssociatedObject.ForceCursor;
                    AssociatedObject.ForceCursor = true;
                    previousCursor = AssociatedObject.Cursor;
                    AssociatedObject.Cursor = IsNorthSouthOnly ? Cursors.ScrollNS : Cursors.ScrollAll;

                    SubscribeMiddleClickScrolling();
                    // Stops any timer left over from an earlier session before the new one is
                    // created, so only one timer calls Scroll.
                    StopTimer();

                    dispatcherTimer = new DispatcherTimer
                    {
                        Interval = TimeSpan.FromMilliseconds(10)
                    };

                    dispatcherTimer.Tick += Scroll;
                    dispatcherTimer.Start();
                }
            }
        }

        private void SubscribeMiddleClickScrolling()
        {
            // SubTree capture keeps mouse events coming to the ScrollViewer and its content even
            // after the pointer leaves its bounds, so moves and releases outside it still reach
            // the handlers.
            Mouse.Capture(AssociatedObject, CaptureMode.SubTree);
            AssociatedObject.PreviewMouseMove += ScrollViewer_PreviewMouseMove;
            AssociatedObject.PreviewMouseUp += ScrollViewer_PreviewMouseUp;
            AssociatedObject.PreviewKeyDown += ScrollViewer_PreviewKeyDown;
            AssociatedObject.PreviewMouseWheel += ScrollViewer_PreviewMouseWheel;
        }

        private void UnsubscribeMiddleClickScrolling()
        {
            StopTimer();

            AssociatedObject.PreviewMouseMove -= ScrollViewer_PreviewMouseMove;
            AssociatedObject.PreviewMouseUp -= ScrollViewer_PreviewMouseUp;
            AssociatedObject.PreviewKeyDown -= ScrollViewer_PreviewKeyDown;
            AssociatedObject.PreviewMouseWheel -= ScrollViewer_PreviewMouseWheel;
            Mouse.Capture(null);
        }

        private void ScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (scrollStarted)
            {
                // Any movement switches to press-and-drag mode, so the next middle release ends
                // scrolling.
                isDeferredMovingStarted = false;
                // The position is taken relative to the ScrollViewer, the same element
                // startPosition came from, so the two points can be subtracted.
                currentPosition = e.GetPosition(AssociatedObject);
            }
        }

        private void Scroll(object sender, EventArgs e)
        {
            if (scrollStarted)
            {
                // Offsets are positive to the right and downward, so moving the mouse below the
                // start point increases VerticalOffset.
                double offsetX = currentPosition.X - startPosition.X;
                double offsetY = currentPosition.Y - startPosition.Y;
                SetCursorType(offsetX, offsetY);

                if (Math.Abs(offsetY) > threshold)
                {
                    double accelerationFactor = GetAccelerationFactor(offsetY);

                    offsetY = Math.Abs(offsetY) < threshold ? 0 : offsetY;
                    // Squaring keeps the sign. The offset already exceeds 50 here, so its square
                    // exceeds 2500, the clamp below gives ±maxSpeed, and each tick moves ±10 times
                    // the acceleration factor.
                    offsetY = offsetY > 0 ? Math.Pow(offsetY, 2) : -Math.Pow(offsetY, 2);

                    offsetY = Math.Abs(offsetY) > maxSpeed
                        ? offsetY > 0 ? maxSpeed : -1 * maxSpeed
                        : offsetY;

                    // Example: 75 below the start gives a factor of 1.5, so VerticalOffset grows
                    // by 15 per tick. 120 below gives 2.4, which is past the boundary and is
                    // doubled to 4.8, so it grows by 48 per tick.
                    AssociatedObject.ScrollToVerticalOffset(
                        AssociatedObject.VerticalOffset + (offsetY * accelerationFactor));
                }

                // The horizontal axis goes through the same steps, but it is skipped completely in
                // north-south mode.
                if (Math.Abs(offsetX) > threshold && !IsNorthSouthOnly)
                {
                    double accelerationFactor = GetAccelerationFactor(offsetX);

                    offsetX = Math.Abs(offsetX) < threshold ? 0 : offsetX;
                    offsetX = offsetX > 0 ? Math.Pow(offsetX, 2) : -Math.Pow(offsetX, 2);

                    offsetX = Math.Abs(offsetX) > maxSpeed
                        ? offsetX > 0 ? maxSpeed : -1 * maxSpeed
                        : offsetX;

                    AssociatedObject.ScrollToHorizontalOffset(
                        AssociatedObject.HorizontalOffset + (offsetX * accelerationFactor));
                }
            }
        }

        /// <summary>
        /// Returns the distance measured in multiples of threshold. An offset of 100 gives 2, which
        /// is returned as it is, while 101 gives 2.02, which is doubled to 4.04, so speed jumps
        /// just past twice the threshold.
        /// </summary>
        private double GetAccelerationFactor(double axisOffset)
        {
            double accelerationFactor = Math.Abs(axisOffset) / threshold; // 1, 2 ...
            if (accelerationFactor <= boundaryAccelerationFactor)
            {
                return accelerationFactor;
            }

            return accelerationFactor * accelerationStep; // x 2, x 3 ...
        }

        /// <summary>
        /// Chooses a direction cursor, using threshold as the dead zone on each axis. An offset
        /// exactly equal to ±threshold matches no branch, so for that tick the cursor keeps its
        /// previous value.
        /// </summary>
        private void SetCursorType(double offsetX, double offsetY)
        {
            if (IsNorthSouthOnly)
            {
                // In north-south mode the horizontal offset never changes the result. ScrollNS is
                // used while the vertical offset is inside the dead zone, ScrollN when the pointer
                // is above the start and ScrollS when it is below.
                if ((Math.Abs(offsetX) < threshold && Math.Abs(offsetY) < threshold) ||
                    (offsetX > threshold && Math.Abs(offsetY) < threshold) ||
                    (offsetX < -threshold && Math.Abs(offsetY) < threshold))
                {
                    AssociatedObject.Cursor = Cursors.ScrollNS;
                }

                if ((Math.Abs(offsetX) < threshold && offsetY < -threshold) ||
                    (offsetX > threshold && offsetY < -threshold) ||
                    (offsetX < -threshold && offsetY < -threshold))
                {
                    AssociatedObject.Cursor = Cursors.ScrollN;
                }
                else if ((Math.Abs(offsetX) < threshold && offsetY > threshold) ||
                         (offsetX > threshold && offsetY > threshold) ||
                         (offsetX < -threshold && offsetY > threshold))
                {
                    AssociatedObject.Cursor = Cursors.ScrollS;
                }
            }
            else
            {
                // Eight directions, plus ScrollAll inside the dead zone. For example, offsetX 80
                // with offsetY -60 gives ScrollNE.
                if (Math.Abs(offsetX) < threshold && Math.Abs(offsetY) < threshold)
                {
                    AssociatedObject.Cursor = Cursors.ScrollAll;
                }
                else if (Math.Abs(offsetX) < threshold && offsetY < -threshold)
                {
                    AssociatedObject.Cursor = Cursors.ScrollN;
                }
                else if (offsetX > threshold && offsetY < -threshold)
                {
                    AssociatedObject.Cursor = Cursors.ScrollNE;
                }
                else if (offsetX > threshold && Math.Abs(offsetY) < threshold)
                {
                    AssociatedObject.Cursor = Cursors.ScrollE;
                }
                else if (offsetX > threshold && offsetY > threshold)
                {
                    AssociatedObject.Cursor = Cursors.ScrollSE;
                }
                else if (Math.Abs(offsetX) < threshold && offsetY > threshold)
                {
                    AssociatedObject.Cursor = Cursors.ScrollS;
                }
                else if (offsetX < -threshold && offsetY > threshold)
                {
                    AssociatedObject.Cursor = Cursors.ScrollSW;
                }
                else if ((offsetX < -threshold && Math.Abs(offsetY) < threshold))
                {
                    AssociatedObject.Cursor = Cursors.ScrollW;
                }
                else if ((offsetX < -threshold && offsetY < -threshold))
                {
                    AssociatedObject.Cursor = Cursors.ScrollNW;
                }
            }
        }

        private void ScrollViewer_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A left or right release always ends the session. A middle release ends it only after
            // the mouse has moved or another press has happened, so a click without moving leaves
            // scrolling running until the next click.
            if (e.ChangedButton == MouseButton.Left ||
                e.ChangedButton == MouseButton.Right ||
                (e.ChangedButton == MouseButton.Middle && (handleUp || !isDeferredMovingStarted)))
            {
                CancelScrolling();

                e.Handled = true;
            }
        }

        /// <summary>
        /// Any key ends scrolling and is swallowed, so it does not also act on the content.
        /// </summary>
        private void ScrollViewer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            CancelScrolling();

            e.Handled = true;
        }

        /// <summary>
        /// The wheel ends scrolling but is left unhandled, so the ScrollViewer still scrolls by
        /// that wheel movement.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            CancelScrolling();
        }

        /// <summary>
        /// Clears the session flags and restores the cursor and ForceCursor saved at the press,
        /// then removes the temporary handlers and releases the mouse capture.
        /// </summary>
        private void CancelScrolling()
        {
            StopTimer();

            scrollStarted = false;
            handleUp = false;
            startPosition = new Point();
            isDeferredMovingStarted = false;
            AssociatedObject.Cursor = previousCursor;
            AssociatedObject.ForceCursor = previousForceCursor;
            UnsubscribeMiddleClickScrolling();
        }

        /// <summary>
        /// Called on every press and every cancel; the null check lets it run when no timer exists.
        /// </summary>
        private void StopTimer()
        {
            if (dispatcherTimer != null)
            {
                dispatcherTimer.Stop();
                dispatcherTimer.Tick -= Scroll;
                dispatcherTimer = null;
            }
        }
    }
}

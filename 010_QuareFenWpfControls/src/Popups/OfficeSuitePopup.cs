using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using QuareFen.Wpf.Windows.FrameworkFork;

namespace QuareFen.Wpf.Controls.Popups
{
    /// <summary>
    /// The suite's popup: PopupEx's placement, with the content that the child's template shows,
    /// how the popup opens and closes (<see cref="PopupOpenClose"/>), with AutoCenter its middle on
    /// the middle of the target's side that it opens on, with NonTopmost a window that is not kept
    /// above other programs' windows, and with ForwardKeyEventsToPlacementTarget the keys pressed
    /// in it handed to its target.
    /// </summary>
    public class OfficeSuitePopup : PopupEx
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            nameof(Content), typeof(object), typeof(OfficeSuitePopup), new PropertyMetadata(null));

        public static readonly DependencyProperty PopupOpenCloseProperty = DependencyProperty.Register(
            nameof(PopupOpenClose), typeof(PopupOpenClose), typeof(OfficeSuitePopup), new PropertyMetadata(PopupOpenClose.None));

        public static readonly DependencyProperty AutoCenterProperty = DependencyProperty.Register(
            nameof(AutoCenter), typeof(bool), typeof(OfficeSuitePopup), new PropertyMetadata(false));

        private readonly DispatcherTimer openTimer = new DispatcherTimer();
        private readonly DispatcherTimer closeTimer = new DispatcherTimer();
        private UIElement hoveredChild;
        private bool closingGracefully;

        public OfficeSuitePopup()
        {
            openTimer.Tick += OpenTimer_Tick;
            closeTimer.Tick += CloseTimer_Tick;
        }

        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        /// <summary>
        /// None, CloseOnAction and OnLoadedToVisible leave opening and closing to the popup's owner
        /// (a callout's service shows it once its target is loaded and visible, and its action
        /// closes it); MouseCapture closes it on a click outside; Hover opens it OpenTimeout
        /// milliseconds after the mouse has come onto its target and closes it CloseTimeout
        /// milliseconds after the mouse has left both the target and the popup.
        /// </summary>
        public PopupOpenClose PopupOpenClose
        {
            get => (PopupOpenClose)GetValue(PopupOpenCloseProperty);
            set => SetValue(PopupOpenCloseProperty, value);
        }

        public bool AutoCenter
        {
            get => (bool)GetValue(AutoCenterProperty);
            set => SetValue(AutoCenterProperty, value);
        }

        public int OpenTimeout { get; set; }

        public int CloseTimeout { get; set; }

        public bool NonTopmost { get; set; }

        public bool ForwardKeyEventsToPlacementTarget { get; set; }

        /// <summary>
        /// Raised once the popup has closed, however it was closed; IsGraceful tells whether it
        /// was closed by the user's own choice through <see cref="Close"/>.
        /// </summary>
        public new event EventHandler<PopupClosedEventArgs> Closed;

        /// <summary>
        /// Closes the popup; focusPlacementTarget hands the keyboard focus back to the element the
        /// popup was opened on.
        /// </summary>
        public void Close(bool isGraceful, bool focusPlacementTarget)
        {
            if (!IsOpen)
            {
                return;
            }

            closingGracefully = isGraceful;
            IsOpen = false;
            if (focusPlacementTarget)
            {
                PlacementTarget?.Focus();
            }
        }

        protected override void OnPlacementTargetChanged(FrameworkElement oldTarget, FrameworkElement newTarget)
        {
            base.OnPlacementTargetChanged(oldTarget, newTarget);
            if (oldTarget != null)
            {
                oldTarget.MouseEnter -= Target_MouseEnter;
                oldTarget.MouseLeave -= Hovered_MouseLeave;
            }

            if (newTarget != null)
            {
                newTarget.MouseEnter += Target_MouseEnter;
                newTarget.MouseLeave += Hovered_MouseLeave;
            }
        }

        protected override void OnOpened(EventArgs e)
        {
            if (PopupOpenClose == PopupOpenClose.MouseCapture)
            {
                StaysOpen = false;
            }

            hoveredChild = Child;
            if (hoveredChild != null)
            {
                hoveredChild.MouseEnter += Child_MouseEnter;
                hoveredChild.MouseLeave += Hovered_MouseLeave;
                hoveredChild.PreviewKeyDown += Child_PreviewKeyDown;
            }

            base.OnOpened(e);

            // HWND_NOTOPMOST: the popup's window stays above its owner only, not above every window.
            if (NonTopmost && Child != null && PresentationSource.FromVisual(Child) is HwndSource source)
            {
                NativeMethods.SetWindowPos(source.Handle, new IntPtr(-2), 0, 0, 0, 0, SWP.NOMOVE | SWP.NOSIZE | SWP.NOACTIVATE);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            openTimer.Stop();
            closeTimer.Stop();
            if (hoveredChild != null)
            {
                hoveredChild.MouseEnter -= Child_MouseEnter;
                hoveredChild.MouseLeave -= Hovered_MouseLeave;
                hoveredChild.PreviewKeyDown -= Child_PreviewKeyDown;
                hoveredChild = null;
            }

            base.OnClosed(e);

            bool isGraceful = closingGracefully;
            closingGracefully = false;
            Closed?.Invoke(this, new PopupClosedEventArgs { IsGraceful = isGraceful });
        }

        /// <summary>
        /// The target's rectangle is moved by the offsets; with AutoCenter, also by half of what
        /// the target is wider (or taller) than the child, so that their middles meet.
        /// </summary>
        protected override Vector GetPlacementOffset(double referenceWidth, double referenceHeight, PlacementMode probingPlacement)
        {
            if (!AutoCenter)
            {
                return new Vector(HorizontalOffset, VerticalOffset);
            }

            Size childSize = GetChildSize(probingPlacement);
            switch (probingPlacement)
            {
                case PlacementMode.Top:
                case PlacementMode.Bottom:
                    return new Vector((referenceWidth - childSize.Width) / 2.0 + HorizontalOffset, VerticalOffset);
                case PlacementMode.Left:
                case PlacementMode.Right:
                    return new Vector(HorizontalOffset, (referenceHeight - childSize.Height) / 2.0 + VerticalOffset);
                default:
                    return new Vector((referenceWidth - childSize.Width) / 2.0 + HorizontalOffset, (referenceHeight - childSize.Height) / 2.0 + VerticalOffset);
            }
        }

        private void Target_MouseEnter(object sender, MouseEventArgs e)
        {
            if (PopupOpenClose != PopupOpenClose.Hover)
            {
                return;
            }

            closeTimer.Stop();
            if (!IsOpen)
            {
                Start(openTimer, OpenTimeout);
            }
        }

        private void Child_MouseEnter(object sender, MouseEventArgs e)
        {
            closeTimer.Stop();
        }

        private void Hovered_MouseLeave(object sender, MouseEventArgs e)
        {
            if (PopupOpenClose != PopupOpenClose.Hover)
            {
                return;
            }

            openTimer.Stop();
            if (IsOpen)
            {
                Start(closeTimer, CloseTimeout);
            }
        }

        private void OpenTimer_Tick(object sender, EventArgs e)
        {
            openTimer.Stop();
            if (PlacementTarget?.IsMouseOver == true)
            {
                IsOpen = true;
            }
        }

        private void CloseTimer_Tick(object sender, EventArgs e)
        {
            closeTimer.Stop();
            if (PlacementTarget?.IsMouseOver != true && Child?.IsMouseOver != true)
            {
                IsOpen = false;
            }
        }

        /// <summary>
        /// A key that the popup's content leaves unhandled goes on to the target, as if it had
        /// been pressed there.
        /// </summary>
        private void Child_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!ForwardKeyEventsToPlacementTarget || PlacementTarget == null || e.Handled)
            {
                return;
            }

            var forwarded = new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, e.Key) { RoutedEvent = Keyboard.KeyDownEvent };
            PlacementTarget.RaiseEvent(forwarded);
            e.Handled = forwarded.Handled;
        }

        private static void Start(DispatcherTimer timer, int milliseconds)
        {
            timer.Interval = TimeSpan.FromMilliseconds(Math.Max(0, milliseconds));
            timer.Start();
        }
    }
}

/*
 * Implements a popup that opens after a delay when the mouse rests on its PlacementTarget, and
 * closes after a delay once the mouse has left both the target and the popup. Two one-shot
 * dispatcher timers carry the delays. Entering the target starts the open timer and cancels the
 * close timer, and leaving the target or the popup does the reverse. Handlers on the target are
 * attached weakly on Loaded and removed on Unloaded. Closing walks outward through nested
 * ArrowPopups, and the IArrowControl members expose offsets and placement so shared arrow code can
 * position the popup.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace OfficeSuite.Controls.Wpf.ArrowControls
{
    /// <summary>
    /// Interaction logic for ArrowPopup.xaml
    /// </summary>
    public partial class ArrowPopup : Popup, IArrowControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Each timer fires at most once per start, because its Tick handler stops it; the
        /// intervals come from OpenDelay and CloseDelay in milliseconds.
        /// </summary>
        readonly DispatcherTimer openTimer = new DispatcherTimer(DispatcherPriority.Render);
        readonly DispatcherTimer closeTimer = new DispatcherTimer(DispatcherPriority.Render);

        public ArrowPopup()
        {
            InitializeComponent();
            openTimer.Tick += (o, e) =>
            {
                // The check runs when the delay ends, so the popup opens only if the mouse is
                // still over the target at that moment.
                OpenWithDelay();
                (o as DispatcherTimer).Stop();
            };

            closeTimer.Tick += (o, e) =>
            {
                TryCloseOnMouseLeave();
                (o as DispatcherTimer).Stop();
            };

            // Marking these events handled keeps clicks, wheel scrolling and most keys inside the
            // popup from bubbling on past it.
            MouseDown += ArrowPopup_MouseDown;
            MouseWheel += ArrowPopup_MouseWheel;
            KeyDown += ArrowPopup_KeyDown;
        }


        private void ArrowPopup_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }

        private void ArrowPopup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void ArrowPopup_KeyDown(object sender, KeyEventArgs e)
        {
            // Allow delete button to flow through to child TextBox-es.
            if (e.Key != Key.Delete)
            {
                e.Handled = true;
            }
        }

        #region Dependency Properties

        /// <summary>
        /// Registered with empty metadata, so it has no default value and no change callback.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register(nameof(Content), typeof(object), typeof(ArrowPopup), new FrameworkPropertyMetadata());

        [Bindable(true), Category("Content")]
        public new object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sizes are read from the PopupContent element rather than the popup, and they stay zero
        /// until that element has been laid out.
        /// </summary>
        public double ContentControlHeight => PopupContent.ActualHeight;

        public double ContentControlWidth => PopupContent.ActualWidth;

        public UIElement ContentControl => Child;

        public static readonly DependencyProperty DefaultPlacementProperty =
            DependencyProperty.Register(nameof(DefaultPlacement), typeof(PlacementMode), typeof(ArrowPopup), new FrameworkPropertyMetadata(PlacementMode.Left));

        [Bindable(true)]
        public PlacementMode DefaultPlacement
        {
            get { return (PlacementMode)GetValue(DefaultPlacementProperty); }
            set { SetValue(DefaultPlacementProperty, value); }
        }

        public static readonly DependencyProperty ArrowMarginProperty =
            DependencyProperty.Register(nameof(ArrowMargin), typeof(double), typeof(ArrowPopup), new FrameworkPropertyMetadata(0.0));

        [Bindable(true)]
        public double ArrowMargin
        {
            get { return (double)GetValue(ArrowMarginProperty); }
            set { SetValue(ArrowMarginProperty, value); }
        }

        public static readonly DependencyProperty CloseOnMouseLeaveProperty =
            DependencyProperty.Register(nameof(CloseOnMouseLeave), typeof(bool), typeof(ArrowPopup), new FrameworkPropertyMetadata(true));

        [Bindable(true)]
        public bool CloseOnMouseLeave
        {
            get { return (bool)GetValue(CloseOnMouseLeaveProperty); }
            set { SetValue(CloseOnMouseLeaveProperty, value); }
        }

        public static readonly DependencyProperty OpenOnMouseEnterProperty =
            DependencyProperty.Register(nameof(OpenOnMouseEnter), typeof(bool), typeof(ArrowPopup), new FrameworkPropertyMetadata(true));

        [Bindable(true)]
        public bool OpenOnMouseEnter
        {
            get { return (bool)GetValue(OpenOnMouseEnterProperty); }
            set { SetValue(OpenOnMouseEnterProperty, value); }
        }


        public static readonly DependencyProperty CloseDelayProperty =
            DependencyProperty.Register(nameof(CloseDelay), typeof(int), typeof(ArrowPopup), new FrameworkPropertyMetadata(500));

        [Bindable(true)]
        public int CloseDelay
        {
            get { return (int)GetValue(CloseDelayProperty); }
            set
            {
                SetValue(CloseDelayProperty, value);
                // Changing the delay updates the running timer's interval, so a value of 250 gives
                // a quarter-second wait from the next start on.
                closeTimer.Interval = TimeSpan.FromMilliseconds(value);
            }
        }


        public static readonly DependencyProperty OpenDelayProperty =
            DependencyProperty.Register(nameof(OpenDelay), typeof(int), typeof(ArrowPopup), new FrameworkPropertyMetadata(500));

        [Bindable(true)]
        public int OpenDelay
        {
            get { return (int)GetValue(OpenDelayProperty); }
            set
            {
                SetValue(OpenDelayProperty, value);
                openTimer.Interval = TimeSpan.FromMilliseconds(value);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Called only from the open timer's Tick; with no target, or with the mouse already gone
        /// from the target, the popup stays closed.
        /// </summary>
        private void OpenWithDelay()
        {
            if (PlacementTarget != null && PlacementTarget.IsMouseOver)
            {
                IsOpen = true;
            }
        }

        private void TargetControlMouseEnter(object sender, MouseEventArgs e)
        {
            if (OpenOnMouseEnter)
            {
                // Starting the open timer while stopping the close timer cancels a close still
                // pending from an earlier leave.
                ToggleTimers(openTimer, closeTimer);
            }
        }

        /// <summary>
        /// Returns the Tag of the enclosing ContentControl named PART_ArrowControlWrapper when that
        /// Tag is an ArrowPopup, and null when no wrapper is found or the Tag is something else.
        /// </summary>
        internal static ArrowPopup GetParentArrowPopup(DependencyObject element)
        {
            return element.FindParent<ContentControl>("PART_ArrowControlWrapper")?.Tag as ArrowPopup;
        }

        /// <summary>
        /// With T = int and no enclosing popup, or a Tag of another type, the result is
        /// default(int), which is 0.
        /// </summary>
        public static T GetParentArrowPopupTag<T>(DependencyObject element)
        {
            var tag = GetParentArrowPopup(element)?.Tag;
            if (tag is T) { return (T)tag; }
            return default(T);
        }

        private void ToggleTimers(DispatcherTimer start, DispatcherTimer stop)
        {
            start.Start();
            stop.Stop();
        }

        private void TargetControlMouseLeave(object sender, MouseEventArgs e)
        {
            if (CloseOnMouseLeave)
            {
                // Mirrors the enter handler: the close timer starts and any pending open is
                // cancelled.
                ToggleTimers(closeTimer, openTimer);
            }
        }

        private void Popup_MouseLeave(object sender, MouseEventArgs e)
        {
            // Unlike the target's leave handler, this one does not check CloseOnMouseLeave;
            // TryCloseOnMouseLeave checks it when the timer fires.
            ToggleTimers(closeTimer, openTimer);
        }

        /// <summary>
        /// With a null PlacementTarget the null-conditional comparison is false, so such a popup is
        /// never closed here; the popup also stays open while the mouse is over either the target
        /// or the popup body.
        /// </summary>
        public void TryCloseOnMouseLeave()
        {
            if (!CloseOnMouseLeave) { return; }
            if (PlacementTarget?.IsMouseOver == false && IsMouseOver == false)
            {
                //only close if no child popup is open
                var childPopup = (Child as UIElement).FindChild<ArrowPopup>(null);
                // A parent therefore stays open while a nested ArrowPopup inside its content is
                // open.
                if (childPopup == null || childPopup?.IsOpen == false)
                {
                    IsOpen = false;
                }
                // The parent is asked to close even when this popup stayed open, so a chain of
                // nested popups shuts from the inside out; each level still checks its own target
                // and body.
                GetParentArrowPopup(this)?.TryCloseOnMouseLeave();
            }
        }
        #endregion
        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            // The parameterless OnOpened runs after the base Popup has raised its Opened event.
            this.OnOpened();
        }

        private void Popup_Loaded(object sender, RoutedEventArgs e)
        {
            // The delays are copied into the timers again here, so values present when the popup
            // loads are applied even if the CLR setters were never called.
            openTimer.Interval = TimeSpan.FromMilliseconds(OpenDelay);
            closeTimer.Interval = TimeSpan.FromMilliseconds(CloseDelay);
            // Without a target there is no hover behaviour, and the popup opens only when IsOpen
            // is set.
            if (PlacementTarget == null)
            {
                return;
            }

            // Through WeakEventManager, the target holds only weak references to these handlers,
            // so the target alone does not keep the popup alive.
            WeakEventManager<UIElement, MouseEventArgs>.AddHandler(PlacementTarget, nameof(PlacementTarget.MouseLeave), TargetControlMouseLeave);
            WeakEventManager<UIElement, MouseEventArgs>.AddHandler(PlacementTarget, nameof(PlacementTarget.MouseEnter), TargetControlMouseEnter);

            if (OpenOnMouseEnter)
            {
                // MouseEnter does not fire when the pointer is already on the target at load time,
                // so the open timer is started here instead.
                if (PlacementTarget?.IsMouseOver == true)
                {
                    ToggleTimers(openTimer, closeTimer);
                }
            }
        }

        private void Popup_Unloaded(object sender, RoutedEventArgs e)
        {
            if (PlacementTarget == null)
            {
                return;
            }
            // These calls undo the two registrations made in Popup_Loaded.
            WeakEventManager<UIElement, MouseEventArgs>.RemoveHandler(PlacementTarget, nameof(PlacementTarget.MouseLeave), TargetControlMouseLeave);
            WeakEventManager<UIElement, MouseEventArgs>.RemoveHandler(PlacementTarget, nameof(PlacementTarget.MouseEnter), TargetControlMouseEnter);
        }

        #region IArrowControl
        /// <summary>
        /// Explicit implementations forward to Popup's own offset and placement properties, so
        /// arrow code working through the interface moves the real popup.
        /// </summary>
        double IArrowControl.HorizontalOffset
        {
            get { return HorizontalOffset; }
            set { HorizontalOffset = value; }
        }

        double IArrowControl.VerticalOffset
        {
            get { return VerticalOffset; }
            set { VerticalOffset = value; }
        }

        PlacementMode IArrowControl.Placement
        {
            get { return Placement; }
            set { Placement = value; }
        }

        UIElement IArrowControl.PlacementTarget => PlacementTarget;

        #endregion
    }
}

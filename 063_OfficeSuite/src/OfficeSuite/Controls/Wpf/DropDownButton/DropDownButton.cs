/*
 * Implements a WPF button that opens and closes a drop-down Popup taken from the template part
 * PART_DropDownPopup. The IsOpen dependency property holds the open state. Clicks, the Escape,
 * Enter and Down keys, and Open and Close all set it. Its change callback passes the state to a
 * popup wrapper, but only while the control is loaded. The wrapper consults this control through
 * the IPopupWrapperOwner callbacks, and its Opened and Closed events raise the routed events and
 * set IsOpen back to false. OnApplyTemplate must run before a popup exists, and Loaded and
 * Unloaded attach and detach the parent window's size and location handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using QuareFen.Wpf.Controls;

namespace OfficeSuite.Controls.Wpf.DropDownButton
{
    /// <summary>
    /// The template is expected to contain a Popup named PART_DropDownPopup; without it
    /// DropDownPopup and the wrapper stay null, so IsOpen can become true with no popup shown,
    /// since every popup step checks for null first.
    /// </summary>
    [TemplatePart(Name = "PART_DropDownPopup", Type = typeof(Popup))]
    public class DropDownButton : Button, IPopupWrapperOwner, IDisposable
    {
        #region Members
        public static readonly DependencyProperty DropDownIndicatorVisibilityProperty = DependencyProperty.Register("DropDownIndicatorVisibility", typeof(Visibility), typeof(DropDownButton), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty AutoOpenDelayProperty = DependencyProperty.Register("AutoOpenDelay", typeof(TimeSpan), typeof(DropDownButton), new PropertyMetadata(TimeSpan.Zero, OnAutoOpenDelayChanged));

        /// <summary>
        /// Read only by OnKeyDown; KeepOpen overrides it, so Escape never closes while KeepOpen is
        /// true.
        /// </summary>
        public static readonly DependencyProperty CloseOnEscapeProperty = DependencyProperty.Register("CloseOnEscape", typeof(bool), typeof(DropDownButton), new PropertyMetadata(true));

        /// <summary>
        /// Defaults to false, unlike CloseOnEscape, so by default Enter does not close an open
        /// drop-down.
        /// </summary>
        public static readonly DependencyProperty CloseOnEnterProperty = DependencyProperty.Register("CloseOnEnter", typeof(bool), typeof(DropDownButton), new PropertyMetadata(false));

        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register("DropDownContent", typeof(object), typeof(DropDownButton), new PropertyMetadata(null, OnDropDownContentChanged));

        /// <summary>
        /// NaN is the WPF value for an unset size.
        /// </summary>
        public static readonly DependencyProperty DropDownWidthProperty = DependencyProperty.Register("DropDownWidth", typeof(double), typeof(DropDownButton), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty DropDownHeightProperty = DependencyProperty.Register("DropDownHeight", typeof(double), typeof(DropDownButton), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty DropDownMaxWidthProperty = DependencyProperty.Register("DropDownMaxWidth", typeof(double), typeof(DropDownButton), new PropertyMetadata(double.PositiveInfinity));

        public static readonly DependencyProperty DropDownMaxHeightProperty = DependencyProperty.Register("DropDownMaxHeight", typeof(double), typeof(DropDownButton), new PropertyMetadata(double.PositiveInfinity));

        /// <summary>
        /// Every change is forwarded to OnIsOpenChanged, which drives the popup wrapper.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(DropDownButton), new PropertyMetadata(false, OnIsOpenPropertyChanged));

        /// <summary>
        /// Mirrored into Popup.StaysOpen both here and in InitializeDropdownPopup, so a value set
        /// before the template is applied still reaches the popup.
        /// </summary>
        public static readonly DependencyProperty KeepOpenProperty = DependencyProperty.Register("KeepOpen", typeof(bool), typeof(DropDownButton), new PropertyMetadata(false, OnKeepOpenChanged));

        /// <summary>
        /// The change callback calls ApplyDropDownButtonPosition, which this class leaves empty for
        /// subclasses.
        /// </summary>
        public static readonly DependencyProperty DropDownButtonPositionProperty = DependencyProperty.Register("DropDownButtonPosition", typeof(DropDownButtonPosition), typeof(DropDownButton), new PropertyMetadata(DropDownButtonPosition.Right, OnDropDownButtonPositionPropertyChanged));

        /// <summary>
        /// The change callback re-applies placement by reading the current DropDownPlacement value,
        /// not the callback arguments.
        /// </summary>
        public static readonly DependencyProperty DropDownPlacementProperty = DependencyProperty.Register("DropDownPlacement", typeof(PlacementMode), typeof(DropDownButton), new PropertyMetadata(PlacementMode.Bottom, OnDropDownPlacementChanged));

        /// <summary>
        /// The change callback copies the new target onto the popup when one exists;
        /// InitializeDropdownPopup copies it again for a popup created later.
        /// </summary>
        public static readonly DependencyProperty PopupPlacementTargetProperty = DependencyProperty.Register("PopupPlacementTarget", typeof(FrameworkElement), typeof(DropDownButton), new PropertyMetadata(null, OnPopupPlacementTargetChanged));

        public static readonly DependencyProperty DropDownContentTemplateProperty = DependencyProperty.Register("DropDownContentTemplate", typeof(DataTemplate), typeof(DropDownButton), new PropertyMetadata(OnDropDownContentTemplateChanged));

        /// <summary>
        /// Changing the selector reruns template selection for the current DropDownContent.
        /// </summary>
        public static readonly DependencyProperty DropDownContentTemplateSelectorProperty = DependencyProperty.Register("DropDownContentTemplateSelector", typeof(DataTemplateSelector), typeof(DropDownButton), new PropertyMetadata(OnDropDownContentTemplateSelectorChanged));

        /// <summary>
        /// Raised from DropDownPopupClosed when the wrapper reports the popup closed, and bubbles
        /// up the element tree.
        /// </summary>
        public static readonly RoutedEvent DropDownClosedEvent = EventManager.RegisterRoutedEvent("DropDownClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDownButton));

        public static readonly RoutedEvent DropDownOpenedEvent = EventManager.RegisterRoutedEvent("DropDownOpened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDownButton));

        /// <summary>
        /// Set once OnApplyTemplate has run and never reset; SetDropDownContentTemplate does
        /// nothing until it is true.
        /// </summary>
        private bool isTemplateApplied;

        /// <summary>
        /// Created in InitializeDropdownPopup with this control as owner; it is disposed and
        /// replaced on every template application and released in Dispose.
        /// </summary>
        private IPopupWrapper popupWrapper;

        /// <summary>
        /// Records in ShouldCloseOnMouseButtonDown whether the drop-down was open when the press
        /// came from elsewhere; ShouldRecaptureMouse reads it, and key presses and popup close
        /// clear it.
        /// </summary>
        private bool isOpenOnDown;

        /// <summary>
        /// True between Loaded and Unloaded; while false, IsOpen changes do not reach the wrapper,
        /// and OnLoaded later resyncs them.
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// Captured in OnApplyTemplate and can be null if the control is not yet in a window;
        /// Loaded and Unloaded use it to attach and detach the window handlers.
        /// </summary>
        private Window parentWindow;

        /// <summary>
        /// True from a left mouse press until the mouse-up outside the popup or any close;
        /// ShouldRecaptureMouse uses it to treat a press on the open button as user-driven.
        /// </summary>
        private bool isUserInitiated;
        #endregion Members

        #region Constructors
        static DropDownButton()
        {
            // Makes WPF look up the default style by this type, which is where the template with
            // PART_DropDownPopup comes from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
        }

        public DropDownButton()
        {
            // Subscribed for the whole lifetime; the handlers toggle isLoaded and the window
            // subscriptions.
            Unloaded += OnUnloaded;
            Loaded += OnLoaded;
        }

        ~DropDownButton()
        {
            // From the finalizer the wrapper's events are detached and the reference dropped, but
            // the wrapper itself is not disposed.
            Dispose(false);
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// CLR event wrapper so handlers can attach to the routed event with += in code or by name
        /// in XAML.
        /// </summary>
        public event RoutedEventHandler DropDownClosed
        {
            add
            {
                AddHandler(DropDownClosedEvent, value);
            }
            remove
            {
                RemoveHandler(DropDownClosedEvent, value);
            }
        }

        public event RoutedEventHandler DropDownOpened
        {
            add
            {
                AddHandler(DropDownOpenedEvent, value);
            }
            remove
            {
                RemoveHandler(DropDownOpenedEvent, value);
            }
        }

        public bool IsOpen
        {
            get
            {
                return (bool)GetValue(IsOpenProperty);
            }
            set
            {
                SetValue(IsOpenProperty, value);
            }
        }

        public bool KeepOpen
        {
            get
            {
                return (bool)GetValue(KeepOpenProperty);
            }
            set
            {
                SetValue(KeepOpenProperty, value);
            }
        }

        public Visibility DropDownIndicatorVisibility
        {
            get
            {
                return (Visibility)GetValue(DropDownIndicatorVisibilityProperty);
            }
            set
            {
                SetValue(DropDownIndicatorVisibilityProperty, value);
            }
        }

        public TimeSpan AutoOpenDelay
        {
            get
            {
                return (TimeSpan)GetValue(AutoOpenDelayProperty);
            }
            set
            {
                SetValue(AutoOpenDelayProperty, value);
            }
        }

        public bool CloseOnEscape
        {
            get
            {
                return (bool)GetValue(CloseOnEscapeProperty);
            }
            set
            {
                SetValue(CloseOnEscapeProperty, value);
            }
        }

        public bool CloseOnEnter
        {
            get
            {
                return (bool)GetValue(CloseOnEnterProperty);
            }
            set
            {
                SetValue(CloseOnEnterProperty, value);
            }
        }

        public object DropDownContent
        {
            get
            {
                return GetValue(DropDownContentProperty);
            }
            set
            {
                SetValue(DropDownContentProperty, value);
            }
        }

        public DropDownButtonPosition DropDownButtonPosition
        {
            get
            {
                return (DropDownButtonPosition)GetValue(DropDownButtonPositionProperty);
            }
            set
            {
                SetValue(DropDownButtonPositionProperty, value);
            }
        }

        public PlacementMode DropDownPlacement
        {
            get
            {
                return (PlacementMode)GetValue(DropDownPlacementProperty);
            }
            set
            {
                SetValue(DropDownPlacementProperty, value);
            }
        }

        public DataTemplate DropDownContentTemplate
        {
            get
            {
                return (DataTemplate)GetValue(DropDownContentTemplateProperty);
            }
            set
            {
                SetValue(DropDownContentTemplateProperty, value);
            }
        }

        public DataTemplateSelector DropDownContentTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)GetValue(DropDownContentTemplateSelectorProperty);
            }
            set
            {
                SetValue(DropDownContentTemplateSelectorProperty, value);
            }
        }

        public double DropDownWidth
        {
            get
            {
                return (double)GetValue(DropDownWidthProperty);
            }
            set
            {
                SetValue(DropDownWidthProperty, value);
            }
        }

        public double DropDownHeight
        {
            get
            {
                return (double)GetValue(DropDownHeightProperty);
            }
            set
            {
                SetValue(DropDownHeightProperty, value);
            }
        }

        public double DropDownMaxWidth
        {
            get
            {
                return (double)GetValue(DropDownMaxWidthProperty);
            }
            set
            {
                SetValue(DropDownMaxWidthProperty, value);
            }
        }

        public double DropDownMaxHeight
        {
            get
            {
                return (double)GetValue(DropDownMaxHeightProperty);
            }
            set
            {
                SetValue(DropDownMaxHeightProperty, value);
            }
        }

        public FrameworkElement PopupPlacementTarget
        {
            get
            {
                return (FrameworkElement)GetValue(PopupPlacementTargetProperty);
            }
            set
            {
                SetValue(PopupPlacementTargetProperty, value);
            }
        }

        /// <summary>
        /// Set by InitializeDropdownPopup from the template; it is null before the template is
        /// applied or when the template lacks the part.
        /// </summary>
        internal Popup DropDownPopup { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Disposes the wrapper and suppresses the finalizer; afterwards popupWrapper is null, so
        /// IsOpen changes have no visible effect until a template is applied again.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Order matters: the flag must be set before SetDropDownContentTemplate so the selector
        /// runs, and the popup must exist before ApplyPopupPlacement because SetPopupPlacement
        /// skips a null popup.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            isTemplateApplied = true;

            SetDropDownContentTemplate();

            InitializeDropdownPopup();

            ApplyPopupPlacement();

            this.parentWindow = Window.GetWindow(this);
        }

        /// <summary>
        /// Only sets IsOpen; the popup follows through the change callback, and only once the
        /// template is applied and the control is loaded.
        /// </summary>
        public void Open()
        {
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }

        /// <summary>
        /// The wrapper calls this on a mouse press. It returns true only when the press came from
        /// this button itself and KeepOpen is false. Any other source returns false and stores the
        /// current IsOpen in isOpenOnDown for the next recapture check.
        /// </summary>
        bool IPopupWrapperOwner.ShouldCloseOnMouseButtonDown(UIElement eventOriginalSource)
        {
            var dropDownButtonSource = eventOriginalSource as DropDownButton;
            if (this == dropDownButtonSource && !KeepOpen)
            {
                isOpenOnDown = false;
                return true;
            }
            else
            {
                isOpenOnDown = IsOpen;
                return false;
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this keeps the popup open when it is open with
        /// KeepOpen set, or when FindParent&lt;DropDownButton&gt; on the source returns this
        /// control; every other release closes it.
        /// </summary>
        bool IPopupWrapperOwner.ShouldCloseOnMouseButtonUp(UIElement eventOriginalSource)
        {
            DropDownButton eventOriginalSourceDropDownButtonParent = eventOriginalSource.FindParent<DropDownButton>(false);
            if (IsOpen && KeepOpen || Equals(eventOriginalSourceDropDownButtonParent))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Keyboard focus moving within the drop-down never closes it from this owner's side.
        /// </summary>
        bool IPopupWrapperOwner.ShouldCloseOnKeyboardFocusWithinChanged(UIElement eventOriginalSource)
        {
            return false;
        }

        /// <summary>
        /// Recapture applies only when the source is this button, because Equals(null) is false for
        /// any other source. It also needs a popup and one of three cases: a closed button whose
        /// popup is closed, that was not open at the press, and that is under the mouse by hit
        /// test; an open button pressed by the user without KeepOpen; or ClickMode.Press with the
        /// left button already released and Enter not held.
        /// </summary>
        bool IPopupWrapperOwner.ShouldRecaptureMouse(DependencyObject eventOriginalSource)
        {
            DropDownButton dropDownButtonSource = eventOriginalSource as DropDownButton;
            var position = Mouse.GetPosition(this);
            var hitVisual = InputHitTest(position);

            if (Equals(dropDownButtonSource))
            {
                if (dropDownButtonSource.DropDownPopup != null && ((!dropDownButtonSource.IsOpen && !dropDownButtonSource.DropDownPopup.IsOpen && !dropDownButtonSource.isOpenOnDown && hitVisual != null) || (IsOpen && isUserInitiated && !KeepOpen) || (ClickMode == ClickMode.Press && Mouse.LeftButton == MouseButtonState.Released && !Keyboard.IsKeyDown(Key.Enter))))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Setting the property fires OnPopupPlacementTargetChanged, which calls this method again
        /// with the same value; that second set is a no-op because the value did not change, so the
        /// recursion stops after one level.
        /// </summary>
        internal void SetPopupPlacementTarget(FrameworkElement placementTarget)
        {
            this.PopupPlacementTarget = placementTarget;

            if (this.DropDownPopup != null)
            {
                this.DropDownPopup.PlacementTarget = this.PopupPlacementTarget;
            }
        }

        /// <summary>
        /// Does nothing before the popup exists; OnApplyTemplate applies the placement again once
        /// it does.
        /// </summary>
        internal void SetPopupPlacement(PlacementMode placement)
        {
            if (this.DropDownPopup != null)
            {
                this.DropDownPopup.Placement = placement;
            }
        }

        /// <summary>
        /// The base raises Click and runs any command first, then the open state is toggled.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();

            if (IsOpen)
            {
                IsOpen = false;
            }
            else
            {
                IsOpen = true;
            }
        }

        /// <summary>
        /// isOpenOnDown is cleared on every key press so a stale mouse-down value cannot reach
        /// ShouldRecaptureMouse. Keys the base class has already handled are left alone.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            isOpenOnDown = false;
            base.OnKeyDown(e);

            if (!e.Handled)
            {
                if (e.Key == Key.Escape)
                {
                    if (IsOpen && CloseOnEscape && !KeepOpen)
                    {
                        IsOpen = false;
                        e.Handled = true;
                        // Returns keyboard focus to the button after the drop-down is closed from
                        // the keyboard.
                        Focus();
                    }
                }
                else if (e.Key == Key.Enter)
                {
                    if (IsOpen && CloseOnEnter && !KeepOpen)
                    {
                        IsOpen = false;
                        e.Handled = true;
                        Focus();
                    }
                }
                else if (e.Key == Key.Down)
                {
                    // Down only opens; pressing Down while open is left unhandled for the
                    // drop-down content.
                    if (!IsOpen)
                    {
                        IsOpen = true;
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// isUserInitiated is set for every left press, even inside the popup. Presses that
        /// originate in this control's own popup are marked handled, so the base Button press logic
        /// does not run for them.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            this.isUserInitiated = true;

            if (IsElementInPopup(e.OriginalSource as FrameworkElement))
            {
                e.Handled = true;
            }
            else
            {
                base.OnMouseLeftButtonDown(e);
            }
        }

        /// <summary>
        /// For releases inside the own popup the method returns early and leaves isUserInitiated
        /// set. Otherwise the base runs first, which can raise Click and toggle IsOpen, and only
        /// then is the flag cleared.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (IsElementInPopup(e.OriginalSource as FrameworkElement))
            {
                e.Handled = true;
                return;
            }

            base.OnMouseLeftButtonUp(e);
            isUserInitiated = false;
        }

        /// <summary>
        /// Base handling runs only when the focus-loss event originated at a descendant; when the
        /// button itself loses focus the base class is skipped.
        /// </summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (!Equals(e.OriginalSource))
            {
                base.OnLostKeyboardFocus(e);
            }
        }

        private void RaisePopupOpened()
        {
            RaiseEvent(new RoutedEventArgs(DropDownOpenedEvent, this));
        }

        private void RaisePopupClosed()
        {
            RaiseEvent(new RoutedEventArgs(DropDownClosedEvent, this));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        /// <summary>
        /// Called whenever DropDownButtonPosition changes; this class leaves it empty for
        /// subclasses to override.
        /// </summary>
        protected virtual void ApplyDropDownButtonPosition()
        {
        }

        /// <summary>
        /// Each named PlacementMode is passed through unchanged, and any value outside them, for
        /// example (PlacementMode)99, falls back to Bottom.
        /// </summary>
        protected virtual void ApplyPopupPlacement()
        {
            switch (DropDownPlacement)
            {
                case PlacementMode.AbsolutePoint:
                    SetPopupPlacement(PlacementMode.AbsolutePoint);
                    break;
                case PlacementMode.Absolute:
                    SetPopupPlacement(PlacementMode.Absolute);
                    break;
                case PlacementMode.Relative:
                    SetPopupPlacement(PlacementMode.Relative);
                    break;
                case PlacementMode.RelativePoint:
                    SetPopupPlacement(PlacementMode.RelativePoint);
                    break;
                case PlacementMode.Bottom:
                    SetPopupPlacement(PlacementMode.Bottom);
                    break;
                case PlacementMode.Left:
                    SetPopupPlacement(PlacementMode.Left);
                    break;
                case PlacementMode.Top:
                    SetPopupPlacement(PlacementMode.Top);
                    break;
                case PlacementMode.Right:
                    SetPopupPlacement(PlacementMode.Right);
                    break;
                case PlacementMode.Mouse:
                    SetPopupPlacement(PlacementMode.Mouse);
                    break;
                case PlacementMode.MousePoint:
                    SetPopupPlacement(PlacementMode.MousePoint);
                    break;
                case PlacementMode.Center:
                    SetPopupPlacement(PlacementMode.Center);
                    break;
                default:
                    SetPopupPlacement(PlacementMode.Bottom);
                    break;
            }
        }

        protected virtual void OnDropDownContentChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// The arguments are ignored; ApplyPopupPlacement reads DropDownPlacement directly.
        /// </summary>
        protected virtual void OnDropDownPlacementChanged(DataTemplate oldValue, DataTemplate newValue)
        {
            ApplyPopupPlacement();
        }

        protected virtual void OnDropDownContentTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
        }

        protected virtual void OnDropDownContentTemplateSelectorChanged(DataTemplateSelector oldValue, DataTemplateSelector newValue)
        {
            SetDropDownContentTemplate();
        }

        /// <summary>
        /// The arguments come new value first. Opening goes through OpenPopup. Closing reaches the
        /// wrapper only while loaded, but isUserInitiated is cleared on every close.
        /// </summary>
        protected virtual void OnIsOpenChanged(bool newValue, bool oldValue)
        {
            if (newValue)
            {
                OpenPopup();
            }
            else
            {
                if (popupWrapper != null && isLoaded)
                {
                    popupWrapper.IsOpen = false;
                }

                this.isUserInitiated = false;
            }
        }

        /// <summary>
        /// Copies the flag to Popup.StaysOpen when the popup exists; otherwise
        /// InitializeDropdownPopup applies it later.
        /// </summary>
        private static void OnKeepOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sdb = d as DropDownButton;
            bool keepOpen = (bool)e.NewValue;
            if (sdb.DropDownPopup != null)
            {
                sdb.DropDownPopup.StaysOpen = keepOpen;
            }
        }

        /// <summary>
        /// The static callbacks share one pattern: cast with as, skip non-DropDownButton senders,
        /// then forward to the instance method.
        /// </summary>
        private static void OnIsOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dropDownButton = d as DropDownButton;
            if (dropDownButton != null)
            {
                dropDownButton.OnIsOpenChanged((bool)e.NewValue, (bool)e.OldValue);
            }
        }

        private static void OnDropDownPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dropDownButton = d as DropDownButton;
            if (dropDownButton != null)
            {
                dropDownButton.OnDropDownPlacementChanged(e.OldValue as DataTemplate, e.NewValue as DataTemplate);
            }
        }

        private static void OnPopupPlacementTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dropDownButton = d as DropDownButton;
            if (dropDownButton != null)
            {
                dropDownButton.SetPopupPlacementTarget(e.NewValue as FrameworkElement);
            }
        }

        private static void OnDropDownContentTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dropDownButton = d as DropDownButton;
            if (dropDownButton != null)
            {
                dropDownButton.OnDropDownContentTemplateChanged(e.OldValue as DataTemplate, e.NewValue as DataTemplate);
            }
        }

        private static void OnDropDownContentTemplateSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dropDownButton = d as DropDownButton;
            if (dropDownButton != null)
            {
                dropDownButton.OnDropDownContentTemplateSelectorChanged(e.OldValue as DataTemplateSelector, e.NewValue as DataTemplateSelector);
            }
        }

        private static void OnDropDownContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dropDownButton = d as DropDownButton;
            if (dropDownButton != null)
            {
                dropDownButton.OnDropDownContentChanged(e.OldValue, e.NewValue);
            }
        }

        private static void OnDropDownButtonPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dropDownButton = d as DropDownButton;
            if (dropDownButton != null)
            {
                dropDownButton.ApplyDropDownButtonPosition();
            }
        }

        /// <summary>
        /// Re-places the open popup when the window resizes so it stays aligned with its target; a
        /// closed drop-down is ignored.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IsOpen)
            {
                FixPopupLocation();
            }
        }

        /// <summary>
        /// Does the same for window moves.
        /// </summary>
        private void OnWindowLocationChanged(object sender, EventArgs e)
        {
            if (IsOpen)
            {
                FixPopupLocation();
            }
        }

        /// <summary>
        /// Changing HorizontalOffset makes the Popup recompute its position, so shifting it by one
        /// and back forces two relayouts with no net change; for example an offset of 4 goes to 5
        /// and then back to 4.
        /// </summary>
        private void FixPopupLocation()
        {
            if (DropDownPopup != null)
            {
                var tempValue = DropDownPopup.HorizontalOffset;
                DropDownPopup.HorizontalOffset = tempValue + 1;
                DropDownPopup.HorizontalOffset = tempValue;
            }
        }

        /// <summary>
        /// Detaches from the window so it no longer holds references to this control through the
        /// handlers.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.isLoaded = false;

            if (this.parentWindow != null)
            {
                parentWindow.SizeChanged -= OnWindowSizeChanged;
                parentWindow.LocationChanged -= OnWindowLocationChanged;
            }
        }

        /// <summary>
        /// Handlers are removed before they are added, so repeated Loaded events, for example after
        /// re-adding the control to the tree, never double-subscribe; removing an absent handler is
        /// a no-op.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.isLoaded = true;

            if (this.parentWindow != null)
            {
                parentWindow.SizeChanged -= OnWindowSizeChanged;
                parentWindow.LocationChanged -= OnWindowLocationChanged;
                parentWindow.LocationChanged += OnWindowLocationChanged;
                parentWindow.SizeChanged += OnWindowSizeChanged;
            }

            // handle situation when the drop down button was open while the parent DropDownButton is not loaded
            var button = sender as DropDownButton;
            // sender is this control. The resync is deferred with BeginInvoke until loading
            // finishes, and it pushes the current IsOpen to the wrapper. This reopens a drop-down
            // whose IsOpen was set to true while the control was unloaded.
            if (button != null && button.popupWrapper != null)
            {
                this.Dispatcher.BeginInvoke(
                    new Action(
                        () =>
                        {
                            button.popupWrapper.IsOpen = IsOpen;
                        }));
            }
        }

        /// <summary>
        /// The wrapper's events are always unhooked, but the wrapper is disposed only when called
        /// from Dispose() and not from the finalizer. A second call does nothing because
        /// popupWrapper is null afterwards.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (popupWrapper != null)
            {
                this.popupWrapper.Closed -= DropDownPopupClosed;
                this.popupWrapper.Opened -= DropDownPopupOpened;

                if (disposing)
                {
                    popupWrapper.Dispose();
                }

                popupWrapper = null;
            }
        }

        /// <summary>
        /// A re-applied template tears down the previous wrapper first. The new wrapper is then
        /// given the current IsOpen, but only on re-initialization. On the first initialization
        /// that sync is left to OnLoaded.
        /// </summary>
        private void InitializeDropdownPopup()
        {
            bool isFirstInitialization = true;
            if (this.popupWrapper != null)
            {
                isFirstInitialization = false;
                this.popupWrapper.Closed -= DropDownPopupClosed;
                this.popupWrapper.Opened -= DropDownPopupOpened;
                this.popupWrapper.Dispose();
                this.popupWrapper = null;
            }

            var popup = base.GetTemplateChild("PART_DropDownPopup");
            this.DropDownPopup = popup as Popup;

            if (this.DropDownPopup != null)
            {
                this.popupWrapper = new AutoClosePopupWrapper(this.DropDownPopup, this, false);
                if (!isFirstInitialization)
                {
                    this.popupWrapper.IsOpen = IsOpen;
                }

                this.popupWrapper.Closed += DropDownPopupClosed;
                this.popupWrapper.Opened += DropDownPopupOpened;

                // Copies values that may have been set before the popup existed.
                this.DropDownPopup.PlacementTarget = this.PopupPlacementTarget;
                this.DropDownPopup.StaysOpen = KeepOpen;
            }
        }

        /// <summary>
        /// Does nothing while unloaded or without a wrapper; IsOpen stays true, and OnLoaded pushes
        /// it to the wrapper later.
        /// </summary>
        private void OpenPopup()
        {
            if (popupWrapper != null && this.isLoaded)
            {
                popupWrapper.IsOpen = true;
            }
        }

        /// <summary>
        /// Raises DropDownOpened and, when KeepOpen is set, releases any mouse capture.
        /// </summary>
        private void DropDownPopupOpened(object sender, EventArgs e)
        {
            RaisePopupOpened();

            if (KeepOpen)
            {
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// If an element inside a popup holds mouse capture, capture moves back to this button. The
        /// closed event is raised before IsOpen becomes false, so when the wrapper closes on its
        /// own, DropDownClosed handlers still see IsOpen as true. Setting IsOpen to false when it
        /// already is false causes no further change callback.
        /// </summary>
        private void DropDownPopupClosed(object sender, EventArgs e)
        {
            var captured = Mouse.Captured as UIElement;

            if (captured != null && captured.FindParent<Popup>(false) != null)
            {
                Mouse.Capture(this);
            }

            RaisePopupClosed();
            IsOpen = false;
            isOpenOnDown = false;
        }

        /// <summary>
        /// Runs only after the template is applied and when a selector is set. A null selection
        /// keeps the existing DropDownContentTemplate.
        /// </summary>
        private void SetDropDownContentTemplate()
        {
            if (this.isTemplateApplied && this.DropDownContentTemplateSelector != null)
            {
                var dataTemplate = this.DropDownContentTemplateSelector.SelectTemplate(this.DropDownContent, this);
                if (dataTemplate != null)
                {
                    this.DropDownContentTemplate = dataTemplate;
                }
            }
        }

        private static void OnAutoOpenDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Returns true only when FindParent&lt;Popup&gt; on the element yields this control's own
        /// popup; a null element or any other popup, such as a nested drop-down's, yields false.
        /// </summary>
        private bool IsElementInPopup(FrameworkElement element)
        {
            if (element != null)
            {
                Popup popup = element.FindParent<Popup>(false);
                if (popup != null)
                {
                    if (popup.Equals(DropDownPopup))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion Methods
    }

    /// <summary>
    /// Extends the library drop down button with properties that affect its style
    /// </summary>
    public class DropDownButtonExtended : DropDownButton
    {
        /// <summary>
        /// Zero-thickness default with no change callback; the value is only stored for styles and
        /// bindings.
        /// </summary>
        public static readonly DependencyProperty DropDownIndicatorMarginProperty = DependencyProperty.Register(nameof(DropDownIndicatorMargin), typeof(Thickness), typeof(DropDownButtonExtended), new PropertyMetadata(new Thickness()));

        /// <summary>
        /// Same as DropDownIndicatorMargin: zero by default and only stored.
        /// </summary>
        public static readonly DependencyProperty ContainerMarginProperty = DependencyProperty.Register(nameof(ContainerMargin), typeof(Thickness), typeof(DropDownButtonExtended), new PropertyMetadata(new Thickness()));

        public Thickness DropDownIndicatorMargin
        {
            get { return (Thickness)GetValue(DropDownIndicatorMarginProperty); }
            set { SetValue(DropDownIndicatorMarginProperty, value); }
        }

        public Thickness ContainerMargin
        {
            get { return (Thickness)GetValue(ContainerMarginProperty); }
            set { SetValue(ContainerMarginProperty, value); }
        }
    }
}

/*
 * Extends the WPF Popup with its own placement engine. It reads and writes Popup's non-public
 * fields, properties and methods by reflection. Dependency-property callbacks, target layout and
 * visibility events, and window auto-resize all funnel into Reposition. On the UI thread,
 * Reposition either places the window with fixed offsets (RepositionAbsoluteInternal) or runs
 * TryRepositionInternal. TryRepositionInternal tries an ordered list of candidate placements,
 * keeps the one whose box overlaps the monitor most, nudges it back on screen and moves the native
 * window with SetWindowPos. The chosen placement and the nudge are then published through
 * CurrentPlacement and NudgedTranslation and their events.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Reflection;
using GalreRex.Framework.Wpf.Controls.Popups.Wrappers;

namespace GalreRex.Framework.Wpf.Controls.Popups
{
    /// <summary>
    /// Popup subclass whose placement state is partly its own (scale factors, last target position)
    /// and partly Popup's private state, reached through the reflection handles below, so both must
    /// stay in step.
    /// </summary>
    public class PopupEx : Popup
    {
        /// <summary>
        /// Single-bit flag values (powers of two), so they can be combined and tested as masks, for
        /// example against the BitVector32 exposed by _cacheValid.
        /// </summary>
        protected enum CacheBits
        {
            CaptureEngaged = 1,
            IsTransparent = 2,
            OnClosedHandlerReopen = 4,
            DropOppositeSet = 8,
            DropOpposite = 0x10,
            AnimateFromRight = 0x20,
            AnimateFromBottom = 0x40,
            HitTestable = 0x80,
            IsDragDropActive = 0x100,
            IsIgnoringMouseEvents = 0x200
        }
        /// <summary>
        /// Popup's own metadata for each overridden property, captured in the static constructor
        /// before the override so the new callbacks can still reach Popup's original change
        /// handlers.
        /// </summary>
        private static readonly PropertyMetadata placementTargetPropertyMetadata;
        private static readonly PropertyMetadata horizontalOffsetPropertyMetadata;
        private static readonly PropertyMetadata verticalOffsetPropertyMetadata;
        private static readonly PropertyMetadata childPropertyMetadata;
        private static readonly PropertyMetadata placementPropertyMetadata;
        /// <summary>
        /// The value comes back from reflection as a boxed copy of the BitVector32 struct, so a
        /// change to a bit only reaches the Popup after the whole value is assigned back through
        /// the setter.
        /// </summary>
        protected BitVector32 _cacheValid
        {
            get
            {
                return (BitVector32)cacheValidFieldInfo.GetValue(this);
            }
            set
            {
                cacheValidFieldInfo.SetValue(this, value);
            }
        }
        private static readonly FieldInfo placementTargetField = typeof(Popup)
            .GetField("PlacementTargetProperty", BindingFlags.Static | BindingFlags.Public);
        private const double Tolerance = 0.01;
        /// <summary>
        /// Reflection handles to Popup's non-public members, resolved once per type. Every wrapper
        /// and forwarding property below goes through them, so a lookup that returns null makes
        /// those members throw on first use.
        /// </summary>
        private static readonly FieldInfo popupRootFieldInfo = typeof(Popup)
            .GetField("_popupRoot", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly FieldInfo secHelperFieldInfo = typeof(Popup)
            .GetField("_secHelper", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly FieldInfo positionInfoFieldInfo = typeof(Popup)
            .GetField("_positionInfo", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly FieldInfo cacheValidFieldInfo = typeof(Popup)
            .GetField("_cacheValid", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly PropertyInfo isTransparentPropertyInfo = typeof(Popup)
            .GetProperty("IsTransparent", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly PropertyInfo dropOppositePropertyInfo = typeof(Popup)
            .GetProperty("DropOpposite", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly PropertyInfo animateFromRightPropertyInfo = typeof(Popup)
            .GetProperty("AnimateFromRight", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly PropertyInfo animateFromBottomPropertyInfo = typeof(Popup)
            .GetProperty("AnimateFromBottom", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo getMouseRectMethodInfo = typeof(Popup)
            .GetMethod("GetMouseRect", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo onWindowResizeMethodInfo = typeof(Popup)
            .GetMethod("OnWindowResize", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo pushTextRenderingModeMethodInfo = typeof(Popup)
            .GetMethod("pushTextRenderingMode", BindingFlags.NonPublic | BindingFlags.Instance);
        /// <summary>
        /// Device-pixel to DIP scale taken from the popup window's TransformToDevice in OnOpened.
        /// It starts at 1.0, so the division in TryRepositionInternal is well defined before the
        /// window exists.
        /// </summary>
        private double scaleFactorX = 1.0;
        private double scaleFactorY = 1.0;
        /// <summary>
        /// Origin of the placement target relative to its visual root at the last layout check.
        /// PlacementTarget_LayoutUpdated only schedules a reposition when this changes.
        /// </summary>
        private Point lastRelativePlacement;
        /// <summary>
        /// Raised by Reposition after CurrentPlacement and NudgedTranslation are already updated,
        /// so handlers read the new values.
        /// </summary>
        public event EventHandler<PlacementChangedEventArgs> PlacementChanged;
        public event EventHandler<NudgedTranslationChangedEventArgs> NudgedTranslationChanged;
        /// <summary>
        /// How far the on-screen nudge moved the popup away from its ideal aligned position, in
        /// DIPs. For example, a shift of -80 device pixels at 1.25 scale is stored as -64.
        /// </summary>
        public static readonly DependencyProperty NudgedTranslationProperty = DependencyProperty
            .Register(nameof(NudgedTranslation), typeof(Vector), typeof(PopupEx), new PropertyMetadata(default(Vector)));
        /// <summary>
        /// Placement actually in effect after flipping, for example Top when Bottom was requested
        /// but did not fit. It is read-only to callers and set only by this class or subclasses.
        /// </summary>
        private static readonly DependencyPropertyKey CurrentPlacementPropertyKey = DependencyProperty
            .RegisterReadOnly(name: nameof(CurrentPlacement),
                propertyType: typeof(PlacementMode),
                ownerType: typeof(PopupEx),
                typeMetadata: new FrameworkPropertyMetadata(PlacementMode.Bottom, FrameworkPropertyMetadataOptions.None));
        public static readonly DependencyProperty CurrentPlacementProperty = CurrentPlacementPropertyKey.DependencyProperty;
        /// <summary>
        /// When true and the system MenuDropAlignment setting is on, GetPointCombination uses the
        /// right-aligned (mirrored) candidates.
        /// </summary>
        public static readonly DependencyProperty UseSystemMenuDropAlignmentParameterProperty =
            DependencyProperty.Register(nameof(UseSystemMenuDropAlignmentParameter),
                typeof(bool),
                typeof(PopupEx),
                new PropertyMetadata(false));
        /// <summary>
        /// When true, Left and Right placements try the side aligned at the top and at the bottom,
        /// on both sides, instead of falling back to Top or Bottom.
        /// </summary>
        public static readonly DependencyProperty UseLegacyBottomLeftRightInterestPointsProperty =
            DependencyProperty.Register(nameof(UseLegacyBottomLeftRightInterestPoints),
                typeof(bool),
                typeof(PopupEx),
                new PropertyMetadata(false));
        /// <summary>
        /// Limits candidates to the requested side and its opposite. It also lets a candidate with
        /// zero on-screen area win, which otherwise only the current placement may do.
        /// </summary>
        public static readonly DependencyProperty UseLegacyOppositePlacementOnlyProperty =
            DependencyProperty.Register(nameof(UseLegacyOppositePlacementOnly),
                typeof(bool),
                typeof(PopupEx),
                new PropertyMetadata(false));
        public static readonly DependencyProperty SurpassOffScreenNudgeProperty =
            DependencyProperty.Register(nameof(SurpassOffScreenNudge),
                typeof(bool),
                typeof(PopupEx),
                new PropertyMetadata(false));
        public static readonly DependencyProperty KeepLeftRightAfterFlipProperty =
            DependencyProperty.Register(nameof(KeepLeftRightAfterFlip),
                typeof(bool),
                typeof(PopupEx),
                new PropertyMetadata(false));
        public static readonly DependencyProperty UseAbsolutePositioningProperty =
            DependencyProperty.Register(nameof(UseAbsolutePositioning),
                typeof(bool),
                typeof(PopupEx),
                new PropertyMetadata(false));
        public static readonly DependencyProperty OpenAtMouseProperty =
            DependencyProperty.Register(nameof(OpenAtMouse),
                typeof(bool),
                typeof(PopupEx),
                new PropertyMetadata(false));
        /// <summary>
        /// Each access builds a new wrapper around Popup's current private helper, so it always
        /// reflects the live window. Nothing is cached here.
        /// </summary>
        private PopupSecurityHelperWrapper _secHelper => new PopupSecurityHelperWrapper(secHelperFieldInfo.GetValue(this));
        /// <summary>
        /// Wraps Popup's private popup-root holder. Its Value is the root element that hosts Child
        /// inside the popup window, and it can be null before the window exists.
        /// </summary>
        internal PopupRootSecurityCriticalDataForSetWrapper _popupRoot
        {
            get => new PopupRootSecurityCriticalDataForSetWrapper(popupRootFieldInfo.GetValue(this));
        }
        /// <summary>
        /// The getter wraps Popup's private position record afresh on each read. The setter writes
        /// back the wrapped instance, so changes made through one wrapper are seen by later reads.
        /// </summary>
        private PositionInfo _positionInfo
        {
            get
            {
                return new PositionInfo(positionInfoFieldInfo.GetValue(this));
            }
            set
            {
                positionInfoFieldInfo.SetValue(this, value.Instance);
            }
        }
        /// <summary>
        /// Window hosting the placement target, refreshed on every target change and every target
        /// layout pass.
        /// </summary>
        public Window PlacementTargetWindow { get; private set; }
        public Vector NudgedTranslation
        {
            get => (Vector)GetValue(NudgedTranslationProperty);
            set => SetValue(NudgedTranslationProperty, value);
        }
        /// <summary>
        /// Only the read-only key can set this, so the setter stays protected and outside code can
        /// only observe it.
        /// </summary>
        public PlacementMode CurrentPlacement
        {
            get => (PlacementMode)GetValue(CurrentPlacementProperty);
            protected set => SetValue(CurrentPlacementPropertyKey, value);
        }
        /// <summary>
        /// See GetPointCombination: the flag only matters combined with
        /// SystemParameters.MenuDropAlignment.
        /// </summary>
        public bool UseSystemMenuDropAlignmentParameter
        {
            get => (bool)GetValue(UseSystemMenuDropAlignmentParameterProperty);
            set => SetValue(UseSystemMenuDropAlignmentParameterProperty, value);
        }
        /// <summary>
        /// Consulted by both GetNumberOfCombinations and GetPointCombination for the Left and Right
        /// modes.
        /// </summary>
        public bool UseLegacyBottomLeftRightInterestPoints
        {
            get => (bool)GetValue(UseLegacyBottomLeftRightInterestPointsProperty);
            set => SetValue(UseLegacyBottomLeftRightInterestPointsProperty, value);
        }
        /// <summary>
        /// Consulted when counting candidates, when building them and when accepting zero-area
        /// candidates in TryRepositionInternal.
        /// </summary>
        public bool UseLegacyOppositePlacementOnly
        {
            get => (bool)GetValue(UseLegacyOppositePlacementOnlyProperty);
            set => SetValue(UseLegacyOppositePlacementOnlyProperty, value);
        }
        /// <summary>
        /// If set true, we can surpass the intersection of popup and its target to find out better placement
        /// as long as the popup is in another monitor
        /// </summary>
        public bool SurpassOffScreenNudge
        {
            get => (bool) GetValue(SurpassOffScreenNudgeProperty);
            set => SetValue(SurpassOffScreenNudgeProperty, value);
        }
        /// <summary>
        /// if set true, placement flip would not affect Left Right placement
        /// </summary>
        public bool KeepLeftRightAfterFlip
        {
            get => (bool) GetValue(KeepLeftRightAfterFlipProperty);
            set => SetValue(KeepLeftRightAfterFlipProperty, value);
        }
        /// <summary>
        /// Use absolute positining and circumvent any nudging intended to remain within window/visible screen area.
        /// </summary>
        public bool UseAbsolutePositioning
        {
            get => (bool)GetValue(UseAbsolutePositioningProperty);
            set => SetValue(UseAbsolutePositioningProperty, value);
        }
        /// <summary>
        /// If set true, the popup is placed relative to the mouse position over the placement target.
        /// </summary>
        public bool OpenAtMouse
        {
            get => (bool)GetValue(OpenAtMouseProperty);
            set => SetValue(OpenAtMouseProperty, value);
        }
        /// <summary>
        /// Each base metadata must be read before its OverrideMetadata call, because the new
        /// callbacks forward to it for objects that are not PopupEx.
        /// </summary>
        static PopupEx()
        {
            // GetMetadata(typeof(Popup)) returns Popup's own registration, not the PopupEx
            // override added further down.
            placementTargetPropertyMetadata = Popup.PlacementTargetProperty
                .GetMetadata(typeof(Popup));
            horizontalOffsetPropertyMetadata = Popup.HorizontalOffsetProperty
                .GetMetadata(typeof(Popup));
            verticalOffsetPropertyMetadata = Popup.VerticalOffsetProperty
                .GetMetadata(typeof(Popup));
            childPropertyMetadata = Popup.ChildProperty
                .GetMetadata(typeof(Popup));
            placementPropertyMetadata = Popup.PlacementProperty
                .GetMetadata(typeof(Popup));
            // The overrides keep Popup's defaults but route changes to the callbacks below, which
            // mostly end in Reposition.
            Popup.PlacementTargetProperty.OverrideMetadata(typeof(PopupEx),
                new FrameworkPropertyMetadata(null, OnPlacementTargetChanged));
            Popup.HorizontalOffsetProperty.OverrideMetadata(typeof(PopupEx),
                new FrameworkPropertyMetadata(horizontalOffsetPropertyMetadata.DefaultValue, OnOffsetChanged));
            Popup.VerticalOffsetProperty.OverrideMetadata(typeof(PopupEx),
                new FrameworkPropertyMetadata(verticalOffsetPropertyMetadata.DefaultValue, OnOffsetChanged));
            Popup.ChildProperty.OverrideMetadata(typeof(PopupEx),
                new FrameworkPropertyMetadata(childPropertyMetadata.DefaultValue, OnChildChanged));
            Popup.PlacementProperty.OverrideMetadata(typeof(PopupEx),
                new FrameworkPropertyMetadata(placementPropertyMetadata.DefaultValue, OnPlacementPropertyChanged));
        }
        /// <summary>
        /// Moves the IsVisibleChanged and LayoutUpdated subscriptions from the old target to the
        /// new one, so only the current target can trigger repositioning. When newTarget is null,
        /// PlacementTargetWindow keeps its previous value.
        /// </summary>
        protected virtual void OnPlacementTargetChanged(FrameworkElement oldTarget, FrameworkElement newTarget)
        {
            // Unsubscribing first keeps a replaced target from calling back into this popup and
            // from keeping it alive through the handlers.
            if (oldTarget != null)
            {
                oldTarget.IsVisibleChanged -= PlacementTarget_IsVisibleChanged;
                oldTarget.LayoutUpdated -= PlacementTarget_LayoutUpdated;
            }
            if (newTarget != null)
            {
                newTarget.IsVisibleChanged += PlacementTarget_IsVisibleChanged;
                newTarget.LayoutUpdated += PlacementTarget_LayoutUpdated;
                // The cast selects the DependencyObject overload of Window.GetWindow.
                PlacementTargetWindow = Window.GetWindow((DependencyObject)newTarget);
                // Swapping, for example, a visible target for a hidden one raises no
                // IsVisibleChanged on either element, so the change is simulated to collapse or
                // show the child. With no old target, nothing is simulated here, and OnOpened
                // handles a hidden target.
                if (oldTarget != null && (oldTarget.IsVisible != newTarget.IsVisible))
                {
                    PlacementTarget_IsVisibleChanged(newTarget, new DependencyPropertyChangedEventArgs(
                        FrameworkElement.IsVisibleProperty,
                        oldTarget.IsVisible,
                        newTarget.IsVisible));
                }
            }
        }
        /// <summary>
        /// Popup's own target handling runs first, then the virtual hook gets both values cast to
        /// FrameworkElement; a target that is not a FrameworkElement arrives as null.
        /// </summary>
        private static void OnPlacementTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            placementTargetPropertyMetadata.PropertyChangedCallback.Invoke(d, e);
            if (d is PopupEx popup)
            {
                popup.OnPlacementTargetChanged(
                    e.OldValue as FrameworkElement,
                    e.NewValue as FrameworkElement
                );
            }
        }
        /// <summary>
        /// Only subscribed on a non-null target, so PlacementTarget is assumed set here. It runs on
        /// every layout pass of the target, hence the cheap position check before any work.
        /// </summary>
        protected virtual void PlacementTarget_LayoutUpdated(object sender, EventArgs e)
        {
            PlacementTargetWindow = Window.GetWindow((DependencyObject)PlacementTarget);
            // A closed popup or a collapsed child (target hidden) needs no placement.
            if (IsOpen && (Child?.Visibility == Visibility.Visible))
            {
                // Maps the target's origin into its visual root's space. For example, a target
                // scrolled from (10,20) to (10,40) yields a new point and one reposition, and
                // later passes at (10,40) do nothing.
                var matrix = PlacementTarget.TransformToAncestor(PlacementTarget.GetVisualRoot());
                var point = matrix.Transform(new Point());
                if (point != lastRelativePlacement)
                {
                    // Reposition is queued at Background priority instead of called inline, so it
                    // runs after the current layout pass finishes rather than from within it.
                    Application.Current.Dispatcher.InvokeAsync(
                        Reposition,
                        System.Windows.Threading.DispatcherPriority.Background);
                    lastRelativePlacement = point;
                }
            }
        }
        /// <summary>
        /// A hidden target collapses the child instead of closing the popup, so IsOpen is kept.
        /// When the target shows again, the child is made visible and placed against the target's
        /// current position.
        /// </summary>
        protected virtual void OnPlacementTargetIsVisibleChanged()
        {
            if (Child != null)
            {
                // A null target counts as not visible, so the child is collapsed.
                if (PlacementTarget?.IsVisible ?? false)
                {
                    Child.Visibility = Visibility.Visible;
                    Reposition();
                }
                else
                {
                    Child.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Adapter from the event signature to the overridable hook.
        /// </summary>
        private void PlacementTarget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnPlacementTargetIsVisibleChanged();
        }
        /// <summary>
        /// For a PopupEx only Reposition runs, because the offsets are applied by this class's
        /// placement code. Other objects get Popup's original offset callback.
        /// </summary>
        private static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PopupEx popup)
            {
                popup.Reposition();
            }
            else if (e.Property == HorizontalOffsetProperty)
            {
                horizontalOffsetPropertyMetadata.PropertyChangedCallback(d, e);
            }
            else if (e.Property == VerticalOffsetProperty)
            {
                verticalOffsetPropertyMetadata.PropertyChangedCallback(d, e);
            }
        }
        /// <summary>
        /// Mirrors Popup's child handling. The new child goes into the popup root only when the
        /// root already exists and the popup is open or already hosts a child, so a root that was
        /// never filled is not filled early.
        /// </summary>
        private static void OnChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PopupEx popup)
            {
                var oldValue = (UIElement)e.OldValue;
                var newValue = (UIElement)e.NewValue;
                if ((popup._popupRoot.Value != null) && (popup.IsOpen || (popup._popupRoot.Value.Child != null)))
                {
                    popup._popupRoot.Value.Child = newValue;
                }
                // Keeps the logical tree in step so resources and inheritance reach the new child
                // through this popup.
                popup.RemoveLogicalChild(oldValue);
                popup.AddLogicalChild(newValue);
                // The new child can have a different size, so placement is recomputed at once.
                popup.Reposition();
                // Calls Popup's private text-rendering push so the new child picks up this popup's
                // text rendering mode.
                popup.pushTextRenderingMode();
            }
            else
            {
                childPropertyMetadata.PropertyChangedCallback(d, e);
            }
        }
        /// <summary>
        /// Any change of Placement recomputes the position for PopupEx instances. Other objects
        /// keep Popup's callback.
        /// </summary>
        private static void OnPlacementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PopupEx popup)
            {
                popup.Reposition();
            }
            else
            {
                placementPropertyMetadata.PropertyChangedCallback(d, e);
            }
        }
        /// <summary>
        /// These four properties forward to Popup's non-public properties by reflection.
        /// DropOpposite and the animation flags are written by the placement code, and
        /// IsTransparent selects the nudging rules.
        /// </summary>
        public bool IsTransparent
        {
            get => (bool)isTransparentPropertyInfo.GetValue(this);
            set => isTransparentPropertyInfo.SetValue(this, value);
        }
        public bool DropOpposite
        {
            get => (bool)dropOppositePropertyInfo.GetValue(this);
            set => dropOppositePropertyInfo.SetValue(this, value);
        }
        public bool AnimateFromBottom
        {
            get => (bool)animateFromBottomPropertyInfo.GetValue(this);
            set => animateFromBottomPropertyInfo.SetValue(this, value);
        }
        public bool AnimateFromRight
        {
            get => (bool)animateFromRightPropertyInfo.GetValue(this);
            set => animateFromRightPropertyInfo.SetValue(this, value);
        }
        /// <summary>
        /// base.OnOpened runs first. The rest of the method relies on _secHelper.Window, which is
        /// checked for null before use.
        /// </summary>
        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            // A target that is already hidden at open time raises no IsVisibleChanged, so the
            // child is collapsed here.
            if (PlacementTarget != null && !PlacementTarget.IsVisible)
            {
                OnPlacementTargetIsVisibleChanged();
            }
            // Builds a delegate bound to this instance and Popup's private OnWindowResize.
            // Delegates with the same target and method compare equal, so the -= below removes
            // Popup's own handler of that form and leaves Window_AutoResized as the resize
            // reaction.
            AutoResizedEventHandler autoResizedEventHandler =
                (AutoResizedEventHandler)Delegate.CreateDelegate(typeof(AutoResizedEventHandler), this, onWindowResizeMethodInfo);
            HwndSource hwndSource = _secHelper.Window;
            if (hwndSource != null)
            {
                // Remove, then add: Window_AutoResized takes over resizes, and Disposed unhooks
                // both handlers when the window goes away.
                hwndSource.AutoResized -= autoResizedEventHandler;
                hwndSource.AutoResized += Window_AutoResized;
                hwndSource.Disposed += PopupWindow_Disposed;
                // M11 and M22 are the horizontal and vertical device scales, for example 1.5 at
                // 144 DPI. TryRepositionInternal divides by them to express the nudge in DIPs.
                Matrix transformToDevice = hwndSource.CompositionTarget.TransformToDevice;
                scaleFactorX = transformToDevice.M11;
                scaleFactorY = transformToDevice.M22;
            }
            // Places the popup once the window exists, because the placement code needs the native
            // handle.
            Reposition();
        }
        /// <summary>
        /// Drops the subscriptions made in OnOpened so a disposed window does not keep calling this
        /// popup.
        /// </summary>
        protected virtual void PopupWindow_Disposed(object sender, EventArgs e)
        {
            if (sender is HwndSource hwndSource)
            {
                hwndSource.AutoResized -= Window_AutoResized;
                hwndSource.Disposed -= PopupWindow_Disposed;
            }
        }
        /// <summary>
        /// Fired when the popup window resizes to fit its content.
        /// </summary>
        protected virtual void Window_AutoResized(object sender, AutoResizedEventArgs e)
        {
            if (_positionInfo == null)
            {
                throw new NullReferenceException(new NullReferenceException().Message);
            }
            // Repositions only on a real size change. Setting ChildSize first makes a second event
            // with the same size a no-op, which stops resize and reposition from feeding each
            // other.
            if (e.Size != _positionInfo.ChildSize)
            {
                _positionInfo.ChildSize = e.Size;
                Reposition();
            }
        }
        /// <summary>
        /// Exposes Popup's private mouse-rectangle helper. GetPlacementTargetInterestPoints uses it
        /// for mouse placements and OpenAtMouse.
        /// </summary>
        public Rect GetMouseRect(PlacementMode placementMode) => (Rect)getMouseRectMethodInfo.Invoke(this, new object[] { placementMode });
        /// <summary>
        /// Public entry to Popup's private method of the same name, used after a child change.
        /// </summary>
        public void pushTextRenderingMode()
        {
            pushTextRenderingModeMethodInfo.Invoke(this, null);
        }
        /// <summary>
        /// Climbs VisualTreeHelper.GetParent until there is no parent and returns the topmost
        /// visual. The result is the child itself when it has no parent.
        /// </summary>
        private static Visual GetRootVisual(Visual child)
        {
            DependencyObject depObj, currentValue = child;
            while ((depObj = VisualTreeHelper.GetParent(currentValue)) != null)
            {
                currentValue = depObj;
            }
            return currentValue as Visual;
        }
        /// <summary>
        /// Falls back to the nearest 2D visual containing this popup's visual parent when no
        /// PlacementTarget is set.
        /// </summary>
        private Visual GetTarget()
        {
            return PlacementTarget ?? VisualTreeHelperExtensions.GetContainingVisual2D(
                VisualTreeHelper.GetParent(this));
        }
        /// <summary>
        /// Picks the monitor nearest to boundingBox and returns either its work area or its full
        /// area in screen pixels. If no monitor handle comes back, the result is the all-zero
        /// rectangle.
        /// </summary>
        private Rect GetScreenBounds(Rect boundingBox, Point p)
        {
            NativeMethods.RECT screen = new NativeMethods.RECT(0, 0, 0, 0);
            NativeMethods.RECT rectangle = PointUtil.FromRect(boundingBox);
            // The rectangle is converted to the native RECT that MonitorFromRect expects.
            IntPtr monitorFromRect = SafeNativeMethods.MonitorFromRect(ref rectangle, 2);
            if (monitorFromRect != IntPtr.Zero)
            {
                var info = new NativeMethods.MONITORINFOEX
                {
                    cbSize = Marshal.SizeOf(typeof(NativeMethods.MONITORINFOEX))
                };
                SafeNativeMethods.GetMonitorInfo(new HandleRef(null, monitorFromRect), info);
                // Menus, tooltips and popups templated by a MenuItem are confined to the work
                // area, but only when point p, the target's first interest point, lies inside that
                // work area. Every other popup may use the whole monitor.
                if ((Child is MenuBase || Child is System.Windows.Controls.ToolTip || this.TemplatedParent is System.Windows.Controls.MenuItem)
                    && p.X >= info.rcWork.left && p.X <= info.rcWork.right && p.Y >= info.rcWork.top && p.Y <= info.rcWork.bottom)
                {
                    screen = info.rcWork;
                }
                else
                {
                    screen = info.rcMonitor;
                }
            }
            // Converts back to a WPF Rect for the intersection tests.
            return PointUtil.ToRect(screen);
        }
        /// <summary>
        /// Number of candidate placements TryRepositionInternal tries for a mode; it must match the
        /// indices GetPointCombination answers. Custom yields 0, so the loop runs zero times and
        /// the window keeps its current position apart from nudging.
        /// </summary>
        private int GetNumberOfCombinations(PlacementMode placement)
        {
            switch (placement)
            {
                case PlacementMode.Absolute:
                    return 1;
                case PlacementMode.Mouse:
                    return 2;
                case PlacementMode.Bottom:
                case PlacementMode.Top:
                    return UseLegacyOppositePlacementOnly ? 2 : 4;
                case PlacementMode.Right:
                case PlacementMode.Left:
                    if (UseLegacyBottomLeftRightInterestPoints)
                    {
                        return 4;
                    }
                    else
                    {
                        return UseLegacyOppositePlacementOnly ? 2 : 4;
                    }
                case PlacementMode.AbsolutePoint:
                    return 4;
                case PlacementMode.RelativePoint:
                case PlacementMode.MousePoint:
                    return 4;
                case PlacementMode.Custom:
                    // 0 candidates: the search loop is skipped entirely.
                    return 0;
                default:
                    return 1;
            }
        }
        /// <summary>
        /// Maps a placement mode and a candidate index to the interest point pair and the placement
        /// that candidate stands for, and reports the primary axis through axis. Index 0 is the
        /// requested side, index 1 its opposite, and indices 2 and 3, when allowed, the
        /// perpendicular sides. An index with no match falls through to the fallback after the
        /// switch.
        /// </summary>
        private PointCombination GetPointCombination(PlacementMode placement, int i,
            out System.Windows.Controls.Primitives.PopupPrimaryAxis axis, bool dropOpposite)
        {
            // Mirrored (right-aligned) candidates are used only when the flag is opted in and the
            // system drop alignment is set.
            bool inverted = (UseSystemMenuDropAlignmentParameter) && SystemParameters.MenuDropAlignment;
            switch (placement)
            {
                // Mouse offers only below and above, so GetNumberOfCombinations returns 2 for it.
                case PlacementMode.Mouse:
                    axis = System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal;
                    if (inverted)
                    {
                        if (i == 0)
                        {
                            return new PointCombination(
                                InterestPoint.BottomRight,
                                InterestPoint.TopRight,
                                PlacementMode.Bottom);
                        }
                        else if (i == 1)
                        {
                            return new PointCombination(
                                InterestPoint.TopRight,
                                InterestPoint.BottomRight,
                                PlacementMode.Top);
                        }
                    }
                    else
                    {
                        if (i == 0)
                        {
                            return new PointCombination(
                                InterestPoint.BottomLeft,
                                InterestPoint.TopLeft,
                                PlacementMode.Bottom);
                        }
                        else if (i == 1)
                        {
                            return new PointCombination(
                                InterestPoint.TopLeft,
                                InterestPoint.BottomLeft,
                                PlacementMode.Top);
                        }
                    }
                    break;
                // After Bottom and Top (indices 0 and 1), indices 2 and 3 try the sides, with axis
                // switched to Vertical to mark the perpendicular candidates.
                case PlacementMode.Bottom:
                    axis = System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal;
                    if (inverted)
                    {
                        if (i == 0)
                        {
                            return new PointCombination(
                                InterestPoint.BottomRight,
                                InterestPoint.TopRight,
                                PlacementMode.Bottom);
                        }
                        else if (i == 1)
                        {
                            return new PointCombination(
                                InterestPoint.TopRight,
                                InterestPoint.BottomRight,
                                PlacementMode.Top);
                        }
                        else if (!UseLegacyOppositePlacementOnly)
                        {
                            // The axis is overwritten only for the perpendicular candidates, so
                            // indices 0 and 1 report Horizontal.
                            axis = System.Windows.Controls.Primitives.PopupPrimaryAxis.Vertical;
                            if (i == 2)
                            {
                                return new PointCombination(
                                    InterestPoint.TopLeft,
                                    InterestPoint.TopRight,
                                    PlacementMode.Left);
                            }
                            else if (i == 3)
                            {
                                return new PointCombination(
                                    InterestPoint.TopRight,
                                    InterestPoint.TopLeft,
                                    PlacementMode.Right);
                            }
                        }
                    }
                    else
                    {
                        if (i == 0)
                        {
                            return new PointCombination(
                                InterestPoint.BottomLeft,
                                InterestPoint.TopLeft,
                                PlacementMode.Bottom);
                        }
                        else if (i == 1)
                        {
                            return new PointCombination(
                                InterestPoint.TopLeft,
                                InterestPoint.BottomLeft,
                                PlacementMode.Top);
                        }
                        else if (!UseLegacyOppositePlacementOnly)
                        {
                            axis = System.Windows.Controls.Primitives.PopupPrimaryAxis.Vertical;
                            if (i == 2)
                            {
                                return new PointCombination(
                                    InterestPoint.TopRight,
                                    InterestPoint.TopLeft,
                                    PlacementMode.Right);
                            }
                            else
                            {
                                return new PointCombination(
                                    InterestPoint.TopLeft,
                                    InterestPoint.TopRight,
                                    PlacementMode.Left);
                            }
                        }
                    }
                    break;
                // Same scheme as Bottom with the first two candidates swapped, so Top is tried
                // before Bottom.
                case PlacementMode.Top:
                    axis = System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal;
                    if (inverted)
                    {
                        if (i == 0)
                        {
                            return new PointCombination(
                                InterestPoint.TopRight,
                                InterestPoint.BottomRight,
                                PlacementMode.Top);
                        }
                        else if (i == 1)
                        {
                            return new PointCombination(
                                InterestPoint.BottomRight,
                                InterestPoint.TopRight,
                                PlacementMode.Bottom);
                        }
                        else if (!UseLegacyOppositePlacementOnly)
                        {
                            axis = System.Windows.Controls.Primitives.PopupPrimaryAxis.Vertical;
                            if (i == 2)
                            {
                                return new PointCombination(
                                    InterestPoint.BottomLeft,
                                    InterestPoint.BottomRight,
                                    PlacementMode.Left);
                            }
                            else if (i == 3)
                            {
                                return new PointCombination(
                                    InterestPoint.BottomRight,
                                    InterestPoint.BottomLeft,
                                    PlacementMode.Right);
                            }
                        }
                    }
                    else
                    {
                        if (i == 0)
                        {
                            return new PointCombination(
                                InterestPoint.TopLeft,
                                InterestPoint.BottomLeft,
                                PlacementMode.Top);
                        }
                        else if (i == 1)
                        {
                            return new PointCombination(
                                InterestPoint.BottomLeft,
                                InterestPoint.TopLeft,
                                PlacementMode.Bottom);
                        }
                        else if (!UseLegacyOppositePlacementOnly)
                        {
                            axis = System.Windows.Controls.Primitives.PopupPrimaryAxis.Vertical;
                            if (i == 2)
                            {
                                return new PointCombination(
                                    InterestPoint.BottomRight,
                                    InterestPoint.BottomLeft,
                                    PlacementMode.Right);
                            }
                            else if (i == 3)
                            {
                                return new PointCombination(
                                    InterestPoint.BottomLeft,
                                    InterestPoint.BottomRight,
                                    PlacementMode.Left);
                            }
                        }
                    }
                    break;
                // Left and Right share one table. Which side comes first depends on the requested
                // placement and on inversion, where inversion also includes the DropOpposite flag.
                case PlacementMode.Right:
                case PlacementMode.Left:
                    axis = System.Windows.Controls.Primitives.PopupPrimaryAxis.Vertical;
                    // DropOpposite makes Right behave as Left and the reverse.
                    // TryRepositionInternal toggles it under KeepLeftRightAfterFlip, so a flipped
                    // side survives into the next pass.
                    inverted = inverted || dropOpposite;
                    if ((inverted && (placement == PlacementMode.Right)) ||
                        (!inverted && (placement == PlacementMode.Left)))
                    {
                        // The legacy table keeps the horizontal axis: it tries one side aligned at
                        // the top, then aligned at the bottom, then the same two on the other
                        // side.
                        if (UseLegacyBottomLeftRightInterestPoints)
                        {
                            if (i == 0)
                            {
                                return new PointCombination(
                                    InterestPoint.TopLeft,
                                    InterestPoint.TopRight,
                                    PlacementMode.Left);
                            }
                            else if (i == 1)
                            {
                                return new PointCombination(
                                    InterestPoint.BottomLeft,
                                    InterestPoint.BottomRight,
                                    PlacementMode.Left);
                            }
                            else if (i == 2)
                            {
                                return new PointCombination(
                                    InterestPoint.TopRight,
                                    InterestPoint.TopLeft,
                                    PlacementMode.Right);
                            }
                            else if (i == 3)
                            {
                                return new PointCombination(
                                    InterestPoint.BottomRight,
                                    InterestPoint.BottomLeft,
                                    PlacementMode.Right);
                            }
                        }
                        else
                        {
                            if (i == 0)
                            {
                                return new PointCombination(
                                    InterestPoint.TopLeft,
                                    InterestPoint.TopRight,
                                    PlacementMode.Left);
                            }
                            else if (i == 1)
                            {
                                return new PointCombination(
                                    InterestPoint.TopRight,
                                    InterestPoint.TopLeft,
                                    PlacementMode.Right);
                            }
                            else if (!UseLegacyOppositePlacementOnly)
                            {
                                // Without the legacy flag, indices 2 and 3 fall back to Top and
                                // Bottom, so the axis becomes Horizontal.
                                axis = System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal;
                                if (i == 2)
                                {
                                    return new PointCombination(
                                        InterestPoint.TopRight,
                                        InterestPoint.BottomRight,
                                        PlacementMode.Top);
                                }
                                else if (i == 3)
                                {
                                    return new PointCombination(
                                        InterestPoint.BottomRight,
                                        InterestPoint.TopRight,
                                        PlacementMode.Bottom);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (UseLegacyBottomLeftRightInterestPoints)
                        {
                            if (i == 0)
                            {
                                return new PointCombination(
                                    InterestPoint.TopRight,
                                    InterestPoint.TopLeft,
                                    PlacementMode.Right);
                            }
                            else if (i == 1)
                            {
                                return new PointCombination(
                                    InterestPoint.BottomRight,
                                    InterestPoint.BottomLeft,
                                    PlacementMode.Right);
                            }
                            else if (i == 2)
                            {
                                return new PointCombination(
                                    InterestPoint.TopLeft,
                                    InterestPoint.TopRight,
                                    PlacementMode.Left);
                            }
                            else if (i == 3)
                            {
                                return new PointCombination(
                                    InterestPoint.BottomLeft,
                                    InterestPoint.BottomRight,
                                    PlacementMode.Left);
                            }
                        }
                        else
                        {
                            if (i == 0)
                            {
                                return new PointCombination(
                                    InterestPoint.TopRight,
                                    InterestPoint.TopLeft,
                                    PlacementMode.Right);
                            }
                            else if (i == 1)
                            {
                                return new PointCombination(
                                    InterestPoint.TopLeft,
                                    InterestPoint.TopRight,
                                    PlacementMode.Left);
                            }
                            else if (!UseLegacyOppositePlacementOnly)
                            {
                                axis = System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal;
                                if (i == 2)
                                {
                                    return new PointCombination(
                                        InterestPoint.TopLeft,
                                        InterestPoint.BottomLeft,
                                        PlacementMode.Top);
                                }
                                else if (i == 3)
                                {
                                    return new PointCombination(
                                        InterestPoint.BottomLeft,
                                        InterestPoint.TopLeft,
                                        PlacementMode.Bottom);
                                }
                            }
                        }
                    }
                    break;
                // The point and relative modes keep the same child corner and try four target
                // corners. Every candidate reports Relative as its placement.
                case PlacementMode.Relative:
                case PlacementMode.AbsolutePoint:
                case PlacementMode.RelativePoint:
                case PlacementMode.MousePoint:
                    axis = System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal;
                    // Mirrored order: the right corners are tried before the left ones.
                    if (inverted)
                    {
                        if (i == 0)
                        {
                            return new PointCombination(
                                InterestPoint.TopLeft,
                                InterestPoint.TopRight,
                                PlacementMode.Relative);
                        }
                        else if (i == 1)
                        {
                            return new PointCombination(
                                InterestPoint.TopLeft,
                                InterestPoint.TopLeft,
                                PlacementMode.Relative);
                        }
                        else if (i == 2)
                        {
                            return new PointCombination(
                                InterestPoint.TopLeft,
                                InterestPoint.BottomRight,
                                PlacementMode.Relative);
                        }
                        else if (i == 3)
                        {
                            return new PointCombination(
                                InterestPoint.TopLeft,
                                InterestPoint.BottomLeft,
                                PlacementMode.Relative);
                        }
                    }
                    else
                    {
                        if (i == 0)
                        {
                            return new PointCombination(
                                InterestPoint.TopLeft,
                                InterestPoint.TopLeft,
                                PlacementMode.Relative);
                        }
                        else if (i == 1)
                        {
                            return new PointCombination(
                                InterestPoint.TopLeft,
                                InterestPoint.TopRight,
                                PlacementMode.Relative);
                        }
                        else if (i == 2)
                        {
                            return new PointCombination(
                                InterestPoint.TopLeft,
                                InterestPoint.BottomLeft,
                                PlacementMode.Relative);
                        }
                        else if (i == 3)
                        {
                            return new PointCombination(
                                InterestPoint.TopLeft,
                                InterestPoint.BottomRight,
                                PlacementMode.Relative);
                        }
                    }
                    break;
                // Center aligns the centers and has no primary axis.
                case PlacementMode.Center:
                    axis = System.Windows.Controls.Primitives.PopupPrimaryAxis.None;
                    return new PointCombination(
                        InterestPoint.Center,
                        InterestPoint.Center,
                        PlacementMode.Center);
                // Absolute and any other mode use a single top-left to top-left candidate.
                default:
                    axis = System.Windows.Controls.Primitives.PopupPrimaryAxis.None;
                    return new PointCombination(
                        InterestPoint.TopLeft,
                        InterestPoint.TopLeft,
                        PlacementMode.Absolute);
            }
            // we should never come here
            return new PointCombination(
                InterestPoint.TopLeft,
                InterestPoint.TopRight,
                PlacementMode.Left);
        }
        /// <summary>
        /// Axis-aligned box around all points. The array must follow the InterestPoint order, with
        /// TopLeft first. For example, points (10,20), (110,20), (10,70), (110,70) and (60,45) give
        /// Rect(10,20,100,50).
        /// </summary>
        private static Rect GetBounds(Point[] interestPoints)
        {
            double left, right, top, bottom;
            // The first point seeds all four edges, so the loop starts at the next index.
            left = right = interestPoints[(int)InterestPoint.TopLeft].X;
            top = bottom = interestPoints[(int)InterestPoint.TopLeft].Y;
            for (int i = (int)InterestPoint.TopRight; i < interestPoints.Length; i++)
            {
                double x = interestPoints[i].X;
                double y = interestPoints[i].Y;
                if (x < left)
                    left = x;
                if (x > right)
                    right = x;
                if (y < top)
                    top = y;
                if (y > bottom)
                    bottom = y;
            }
            // Width and height are never negative here, because right is at least left and bottom
            // at least top.
            return new Rect(left, top, right - left, bottom - top);
        }
        /// <summary>
        /// These modes are placed against the screen or the mouse rather than the target, so the
        /// target and flow-direction paths are skipped for them.
        /// </summary>
        private static bool IsAbsolutePlacementMode(PlacementMode placement)
        {
            return
                (placement == PlacementMode.Absolute) ||
                (placement == PlacementMode.AbsolutePoint) ||
                (placement == PlacementMode.Mouse) ||
                (placement == PlacementMode.MousePoint);
        }
        /// <summary>
        /// The order matches the InterestPoint indices used everywhere: TopLeft, TopRight,
        /// BottomLeft, BottomRight, then Center.
        /// </summary>
        private static Point[] InterestPointsFromRect(Rect rect) =>
            new Point[]
            {
                rect.TopLeft,
                rect.TopRight,
                rect.BottomLeft,
                rect.BottomRight,
                new Point(
                    x: rect.Left + (rect.Width / 2.0),
                    y: rect.Top + (rect.Height / 2.0)
                )
            };
        /// <summary>
        /// Used to mirror a rectangle's left and right corners in place.
        /// </summary>
        private static void SwapPoints(ref Point p1, ref Point p2)
        {
            var tmp = p1;
            p1 = p2;
            p2 = tmp;
        }
        /// <summary>
        /// Composes the element-to-root transform with the root's own visual transform and the
        /// device transform, so points end in device pixels of the root's client area.
        /// </summary>
        private static GeneralTransform TransformToClient(Visual visual, Visual rootVisual) => new GeneralTransformGroup()
        {
            Children =
            {
                visual.TransformToAncestor(rootVisual),
                new MatrixTransform(
                    PointUtil.GetVisualTransform(rootVisual) *
                        PopupSecurityHelper.GetTransformToDevice(rootVisual)
                )
            }
        };
        /// <summary>
        /// Returns the popup interest points in device pixel coordinates relative to the root visual.
        /// </summary>
        private Point[] GetChildInterestPoints(PlacementMode placement)
        {
            // With no child, five points at the origin are returned, so the candidate areas all
            // come out as 0.
            UIElement child = Child;
            if (child == null)
            {
                return InterestPointsFromRect(default(Rect));
            }
            // The corners start in the child's own coordinates, taken from its render size.
            Point[] childInterestPoints = InterestPointsFromRect(new Rect(default(Point), child.RenderSize));
            // When the target and the child differ in FlowDirection, left and right corners are
            // exchanged, so "left-aligned" follows the target's reading direction. Screen and
            // mouse modes skip this because they have no target orientation.
            if (GetTarget() is UIElement target && !IsAbsolutePlacementMode(placement) &&
                ((FlowDirection)target.GetValue(FrameworkElement.FlowDirectionProperty) !=
                 (FlowDirection)child.GetValue(FrameworkElement.FlowDirectionProperty)))
            {
                SwapPoints(ref childInterestPoints[0], ref childInterestPoints[1]);
                SwapPoints(ref childInterestPoints[2], ref childInterestPoints[3]);
            }
            // Subtracting the popup root's current animation offset keeps a slide animation in
            // progress from shifting the computed placement. _popupRoot.Value must be non-null
            // here, which Reposition checks before calling in.
            Vector animatedOffset = _popupRoot.Value.AnimationOffset;
            var trans = TransformToClient(child, _popupRoot.Value as FrameworkElement);
            // Five points: the four corners and the center.
            for (int i = 0; i < 5; i++)
            {
                trans.TryTransform(childInterestPoints[i] - animatedOffset, out childInterestPoints[i]);
            }
            return childInterestPoints;
        }
        /// <summary>
        /// Hook for subclasses to choose how far the reference box is shifted for the placement
        /// being probed. The base returns the reference size as the shift.
        /// </summary>
        protected virtual Vector GetPlacementOffset(
            double referenceWidth,
            double referenceHeight,
            PlacementMode probingPlacement
        ) => new Vector(referenceWidth, referenceHeight);
        /// <summary>
        /// A FrameworkElement target gets its offset from GetPlacementOffset over its actual size.
        /// Any other target uses the popup's HorizontalOffset and VerticalOffset as they stand.
        /// </summary>
        protected Vector GetPlacementTargetOffset(PlacementMode probingPlacement)
        {
            var placementTargetOffset = new Vector();
            // The probing placement is passed on, so an override can return a different shift for
            // each candidate tried.
            if (this.PlacementTarget is FrameworkElement frameworkPlacementTarget)
            {
                placementTargetOffset = GetPlacementOffset(
                    referenceWidth: frameworkPlacementTarget.ActualWidth,
                    referenceHeight: frameworkPlacementTarget.ActualHeight,
                    probingPlacement: probingPlacement
                );
            }
            else
            {
                var horizontalOffset = this.HorizontalOffset;
                var verticalOffset = this.VerticalOffset;
                placementTargetOffset = new Vector(
                    x: horizontalOffset,
                    y: verticalOffset
                );
            }
            return placementTargetOffset;
        }
        /// <summary>
        /// Returns the placement target interest points in device pixel coordinates relative to the root visual.
        /// </summary>
        private Point[] GetPlacementTargetInterestPoints(PlacementMode placement, PlacementMode probingPlacement)
        {
            // The position record is created on first use, so the mouse-rectangle cache below has
            // somewhere to live.
            if (_positionInfo == null)
            {
                _positionInfo = new Wrappers.PositionInfo();
            }
            // An explicit PlacementRectangle is used as is. Rect.Empty means none was given.
            Rect boundingBox = PlacementRectangle;
            Point[] placementTargetInterestPoints;
            // Computed before the branches, and replaced for OpenAtMouse by a mouse-based offset.
            Vector placementOffset = GetPlacementTargetOffset(probingPlacement);
            // Target-relative path: it needs a UIElement target and a mode that is not screen- or
            // mouse-based.
            if ((GetTarget() is UIElement target) && !IsAbsolutePlacementMode(placement))
            {
                // With no PlacementRectangle, Relative modes anchor at a zero-size box on the
                // target's origin, and the others use the target's full render box.
                if (boundingBox == Rect.Empty)
                {
                    switch (placement)
                    {
                        case PlacementMode.Relative:
                        case PlacementMode.RelativePoint:
                            boundingBox = default(Rect);
                            break;
                        default:
                            boundingBox = new Rect(0.0, 0.0, target.RenderSize.Width, target.RenderSize.Height);
                            break;
                    }
                }
                // Points go from target coordinates to the root's client area in device pixels,
                // then to screen coordinates.
                var rootVisual = GetRootVisual(target);
                var trans = TransformToClient(target, rootVisual);
                PopupSecurityHelperWrapper sechelper = _secHelper;
                // OpenAtMouse replaces the offset with one derived from the mouse position
                // relative to the target's top-left corner.
                if (OpenAtMouse)
                {
                    trans.TryTransform(boundingBox.TopLeft, out var globalPoint);
                    // The mouse rectangle is computed once and reused while it stays non-empty, so
                    // later repositions keep the spot where the popup first opened.
                    if (_positionInfo.MouseRect == Rect.Empty)
                    {
                        _positionInfo.MouseRect = GetMouseRect(placement);
                    }
                    sechelper.ClientToScreen(rootVisual, _positionInfo.MouseRect.Location);
                    var topLeftRoot = sechelper.ClientToScreen(rootVisual, globalPoint);
                    // Screen distance from the target's top-left corner to the mouse. For example,
                    // a mouse at (500,300) and a corner at (400,250) give xDistance 100 and
                    // yDistance 50, so the reference size passed on is (200,100).
                    var yDistance = _positionInfo.MouseRect.Y - topLeftRoot.Y;
                    var xDistance = _positionInfo.MouseRect.X - topLeftRoot.X;
                    placementOffset = GetPlacementOffset(
                        referenceWidth: xDistance * 2.0,
                        referenceHeight: yDistance * 2.0,
                        probingPlacement: probingPlacement
                    );
                }
                // The shift is applied in target coordinates, before the transform to screen.
                boundingBox.Offset(placementOffset);
                placementTargetInterestPoints = InterestPointsFromRect(boundingBox);
                // Each of the five points goes to the root client area and then to screen
                // coordinates.
                for (int i = 0; i < 5; i++)
                {
                    trans.TryTransform(placementTargetInterestPoints[i], out placementTargetInterestPoints[i]);
                    placementTargetInterestPoints[i] = sechelper.ClientToScreen(rootVisual, placementTargetInterestPoints[i]);
                }
            }
            else
            {
                // Screen-based path: mouse modes anchor at the cached mouse rectangle, and the
                // rest use PlacementRectangle or a zero box at the origin.
                if (placement == PlacementMode.Mouse || placement == PlacementMode.MousePoint)
                {
                    if (_positionInfo.MouseRect == Rect.Empty)
                    {
                        _positionInfo.MouseRect = GetMouseRect(placement);
                    }
                    boundingBox = _positionInfo.MouseRect;
                }
                else if (boundingBox == Rect.Empty)
                {
                    boundingBox = default(Rect);
                }
                // The offset is converted to device pixels before use. For example, (10,5) at 1.5
                // scale becomes (15,7.5).
                placementOffset = _secHelper.GetTransformToDeviceMethodInfo().Transform(placementOffset);
                boundingBox.Offset(placementOffset);
                placementTargetInterestPoints = InterestPointsFromRect(boundingBox);
            }
            return placementTargetInterestPoints;
        }
        /// <summary>
        /// Picks the best candidate placement, nudges it onto the monitor if allowed, moves the
        /// native window and reports the chosen placement and the nudge in DIPs. It always returns
        /// true.
        /// </summary>
        private bool TryRepositionInternal(out PlacementMode newPlacement, out Vector nudgedTranslation)
        {
            newPlacement = PlacementMode.Absolute;
            nudgedTranslation = new Vector();
            // Stays null only when no candidate is tried (Custom). The block after the loop then
            // computes the target points itself.
            Point[] peerInterestPoints = null;
            Point[] childInterestPoints = GetChildInterestPoints(Placement);
            Rect tempBox;
            Rect newPopupBounds = default(Rect);
            Rect screenBounds;
            Rect wBox = GetBounds(childInterestPoints);
            double childRectArea = wBox.Width * wBox.Height;
            PositionInfo positionInfo = _positionInfo;
            // Index of the winning candidate, or -1 when none was accepted.
            int skip = -1;
            // Starts from the window's current position, so with no accepted candidate the popup
            // stays where it is, apart from nudging.
            Vector translation = new Vector(positionInfo.X, positionInfo.Y);
            // Starting below 0 lets the first candidate win even with zero visible area, subject
            // to the acceptance rule below.
            double maxArea = -1;
            PointCombination bestScenario = default(PointCombination);
            // The count must match the indices GetPointCombination handles for the same mode.
            int n = GetNumberOfCombinations(Placement);
            for (int i = 0; i < n; i++)
            {
                bool right = false;
                bool bottom = false;
                double area;
                var axis = System.Windows.Controls.Primitives.PopupPrimaryAxis.None;
                bool dropOpposite = DropOpposite;
                // Each candidate is evaluated against the same child box. Only the alignment pair
                // and the target points change.
                PointCombination pointCombination = GetPointCombination(Placement, i, out axis, dropOpposite);
                InterestPoint target = pointCombination.TargetInterestPoint;
                InterestPoint child = pointCombination.ChildInterestPoint;
                Vector vector;
                // The target points are recomputed per candidate because the placement offset can
                // depend on the probed placement.
                peerInterestPoints = GetPlacementTargetInterestPoints(Placement, pointCombination.Placement);
                newPopupBounds = GetBounds(peerInterestPoints);
                // Translation that puts the child's chosen corner on the target's chosen corner.
                vector = peerInterestPoints[(int)target] - childInterestPoints[(int)child];
                // Records which child corner is the anchor, so the open animation can start from
                // that side.
                right = (child == InterestPoint.TopRight || child == InterestPoint.BottomRight);
                bottom = (child == InterestPoint.BottomLeft || child == InterestPoint.BottomRight);
                tempBox = Rect.Offset(wBox, vector);
                // The monitor is chosen from the target's bounds and its first interest point, so
                // the popup is measured against the target's monitor.
                screenBounds = GetScreenBounds(newPopupBounds, peerInterestPoints[0]);
                var intersect = Rect.Intersect(screenBounds, tempBox);
                if (intersect != Rect.Empty)
                {
                    area = intersect.Width * intersect.Height;
                }
                else
                {
                    area = 0.0;
                }
                // A candidate must beat the best so far by more than Tolerance, so ties keep the
                // earlier, preferred candidate. For example, a 200x100 child showing 200x60 at
                // Bottom (12000) loses to 200x100 at Top (20000).
                if (area - maxArea > Tolerance)
                {
                    // A fully off-screen candidate is accepted only in legacy mode or when it
                    // keeps the current placement. This keeps the popup from jumping to a side it
                    // cannot show anything on.
                    if ((UseLegacyOppositePlacementOnly) || (area > 0.0) || (pointCombination.Placement == CurrentPlacement))
                    {
                        skip = i;
                        translation = vector;
                        maxArea = area;
                        bestScenario = pointCombination;
                        AnimateFromRight = right;
                        AnimateFromBottom = bottom;
                        // A candidate whose visible area equals the whole child area is fully on
                        // screen, so the search stops early.
                        if (Math.Abs(area - childRectArea) < Tolerance)
                        {
                            break;
                        }
                    }
                }
            }
            // An index of 2 or more means a fallback beyond the simple flip won. For Left and
            // Right under KeepLeftRightAfterFlip, DropOpposite is toggled so the next pass starts
            // from the other side, since Reposition only clears it when that flag is off.
            if (skip >= 2)
            {
                if ((Placement == PlacementMode.Right || Placement == PlacementMode.Left))
                {
                    if (KeepLeftRightAfterFlip)
                    {
                        DropOpposite = !DropOpposite;
                    }
                }
            }
            var setWrapper = _secHelper;
            var transformToDevice = setWrapper.GetTransformToDeviceMethodInfo();
            var fe = (FrameworkElement)_popupRoot.Value;
            // The box is rebuilt from the popup root's render size converted to device pixels. The
            // size is cast through Point so that Transform applies to it, and the box is then
            // placed at the chosen translation.
            wBox = new Rect((Size)transformToDevice.Transform((Point)fe.RenderSize));
            wBox.Offset(translation);
            var oldTranslation = translation;
            // Only reached without any candidate tried. The target points are then computed for
            // the default scenario, so the monitor lookup still has input.
            if (peerInterestPoints == null)
            {
                peerInterestPoints = GetPlacementTargetInterestPoints(Placement, bestScenario.Placement);
                newPopupBounds = GetBounds(peerInterestPoints);
            }
            screenBounds = GetScreenBounds(newPopupBounds, peerInterestPoints[0]);
            var interestPoint = Rect.Intersect(screenBounds, wBox);
            // SurpassOffScreenNudge skips the clamping entirely, so the popup may cross into
            // another monitor or off screen.
            if (!SurpassOffScreenNudge)
            {
                // Nudging runs only when part of the popup box lies off the chosen monitor area.
                if (Math.Abs(interestPoint.Width - wBox.Width) > Tolerance || Math.Abs(interestPoint.Height - wBox.Height) > Tolerance)
                {
                    var pt1 = peerInterestPoints[(int)InterestPoint.TopLeft];
                    Vector vDir1 = peerInterestPoints[(int)InterestPoint.TopRight] - pt1;
                    vDir1.Normalize();
                    bool isTransparent = IsTransparent;
                    // Clamps horizontally when the window is opaque, or when the target's top edge
                    // is horizontal. A zero-length edge, such as from an empty box, normalizes to
                    // NaN and is treated the same. For example, with a screen right of 1920 and a
                    // 300-wide box at 1700, X becomes 1620.
                    if (!isTransparent || Double.IsNaN(vDir1.Y) || Math.Abs(vDir1.Y) < Tolerance)
                    {
                        if (wBox.Right > screenBounds.Right)
                        {
                            translation.X = screenBounds.Right - wBox.Width;
                        }
                        else if (wBox.Left < screenBounds.Left)
                        {
                            translation.X = screenBounds.Left;
                        }
                    }
                    else if (isTransparent && Math.Abs(vDir1.X) < Tolerance)
                    {
                        // A transparent popup whose target's top edge runs vertically (rotated a
                        // quarter turn) is clamped on Y instead.
                        if (wBox.Bottom > screenBounds.Bottom)
                        {
                            translation.Y = screenBounds.Bottom - wBox.Height;
                        }
                        else if (wBox.Top < screenBounds.Top)
                        {
                            translation.Y = screenBounds.Top;
                        }
                    }
                    // The target's left edge, from bottom-left up to top-left, decides the second
                    // axis the same way. It is vertical for an unrotated target, so Y is clamped.
                    var pt2 = peerInterestPoints[(int)InterestPoint.BottomLeft];
                    Vector vDir2 = pt1 - pt2;
                    vDir2.Normalize();
                    // Opaque windows always clamp Y, so between the two blocks an opaque popup is
                    // clamped on both axes.
                    if (!isTransparent || Double.IsNaN(vDir2.X) || Math.Abs(vDir2.X) < Tolerance)
                    {
                        if (wBox.Bottom > screenBounds.Bottom)
                        {
                            translation.Y = screenBounds.Bottom - wBox.Height;
                        }
                        else if (wBox.Top < screenBounds.Top)
                        {
                            translation.Y = screenBounds.Top;
                        }
                    }
                    else if (isTransparent && Math.Abs(vDir2.Y) < Tolerance)
                    {
                        if (wBox.Right > screenBounds.Right)
                        {
                            translation.X = screenBounds.Right - wBox.Width;
                        }
                        else if (wBox.Left < screenBounds.Left)
                        {
                            translation.X = screenBounds.Left;
                        }
                    }
                }
            }
            // Only the part of the move caused by clamping is reported. It is zero when no nudge
            // happened.
            var popupMovement = (translation - oldTranslation);
            // Device pixels are converted back to DIPs with the scale captured in OnOpened.
            nudgedTranslation = new Vector(popupMovement.X / scaleFactorX, popupMovement.Y / scaleFactorY);
            // The native window position is in whole pixels, so the translation is converted to
            // integers before it is compared and stored.
            int iTranslation = DoubleUtil.DoubleToInt(translation.X);
            int jTranslation = DoubleUtil.DoubleToInt(translation.Y);
            if (iTranslation != _positionInfo.X || jTranslation != _positionInfo.Y)
            {
                _positionInfo.X = iTranslation;
                _positionInfo.Y = jTranslation;
            }
            // Moves the popup window to the stored position, keeping its size, its Z order and its
            // activation state.
            NativeMethods.SetWindowPos(
                setWrapper.Handle,
                new IntPtr(-2),
                _positionInfo.X,
                _positionInfo.Y,
                0,
                0,
                NativeMethods.SWP.NOACTIVATE | NativeMethods.SWP.NOSIZE | NativeMethods.SWP.NOZORDER);
            // The chosen candidate's placement, which differs from Placement after a flip.
            newPlacement = bestScenario.Placement;
            return true;
        }
        /// <summary>
        /// Fixed placement with no flipping or nudging. The popup is centered on the cross axis and
        /// pushed out by the offsets. It needs a FrameworkElement child and target, and otherwise
        /// the window is not moved.
        /// </summary>
        private void RepositionAbsoluteInternal()
        {
            if (Child is FrameworkElement popupContent)
            {
                if (PlacementTarget is FrameworkElement placementTargetElement)
                {
                    var popupTranslationX = 0.0d;
                    var popupTranslationY = 0.0d;
                    // Mouse and any mode not listed keep (0,0), which places the popup at the
                    // target's top-left corner.
                    switch (Placement)
                    {
                        case PlacementMode.Mouse:
                            // Would be quite involved to implement, not supporting it for now.
                            break;
                        case PlacementMode.Bottom:
                            // For example, a 100x30 target and a 60-wide popup with zero offsets
                            // give X = 20 and Y = 30, so the popup is centered below the target.
                            popupTranslationY = placementTargetElement.ActualHeight + VerticalOffset;
                            popupTranslationX = ((placementTargetElement.ActualWidth - popupContent.ActualWidth) / 2) + HorizontalOffset;
                            break;
                        case PlacementMode.Right:
                            popupTranslationX = placementTargetElement.ActualWidth + HorizontalOffset;
                            popupTranslationY = ((placementTargetElement.ActualHeight - popupContent.ActualHeight) / 2) + VerticalOffset;
                            break;
                        case PlacementMode.Left:
                            // For Left and Top the offset is added to the popup's extent before
                            // negating, so a positive offset moves the popup further away from the
                            // target.
                            popupTranslationX = -(popupContent.ActualWidth + HorizontalOffset);
                            popupTranslationY = ((placementTargetElement.ActualHeight - popupContent.ActualHeight) / 2) + VerticalOffset;
                            break;
                        case PlacementMode.Top:
                            popupTranslationY = -(popupContent.ActualHeight + VerticalOffset);
                            popupTranslationX = ((placementTargetElement.ActualWidth - popupContent.ActualWidth) / 2) + HorizontalOffset;
                            break;
                    }
                    // PointToScreen yields screen pixels, and the int casts truncate them for
                    // SetWindowPos.
                    var screenPosition = PlacementTarget.PointToScreen(new Point(popupTranslationX, popupTranslationY));
                    NativeMethods.SetWindowPos(
                        _secHelper.Handle,
                        new IntPtr(-2),
                        (int)screenPosition.X,
                        (int)screenPosition.Y,
                        0,
                        0,
                        NativeMethods.SWP.NOACTIVATE | NativeMethods.SWP.NOSIZE | NativeMethods.SWP.NOZORDER
                    );
                }
            }
        }
        /// <summary>
        /// Reports the requested placement, the placement in effect and the current nudge.
        /// Reposition calls it after updating both properties.
        /// </summary>
        protected virtual void OnPlacementChanged()
        {
            PlacementChanged?.Invoke(this, new PlacementChangedEventArgs(Placement, CurrentPlacement, NudgedTranslation));
        }
        /// <summary>
        /// Raised only when the nudge changed while the placement did not, since a placement change
        /// already carries the nudge.
        /// </summary>
        protected virtual void OnNudgedTranslationChanged()
        {
            NudgedTranslationChanged?.Invoke(this, new NudgedTranslationChangedEventArgs(NudgedTranslation));
        }
        /// <summary>
        /// Walks up from any element to the popup root that hosts it. It returns null for a null
        /// input or when no such ancestor is found.
        /// </summary>
        public static FrameworkElement GetPopup(DependencyObject dependencyObject) => (
            (dependencyObject?.FindParent(PopupRootWrapper.PopupRootType, false))
            as FrameworkElement
        );
        /// <summary>
        /// Single entry point for all placement updates. It can be called from any thread and does
        /// nothing while the popup is closed or its window is gone.
        /// </summary>
        public void Reposition()
        {
            // Off the UI thread, IsOpen cannot be read, so the call is always marshalled to the
            // dispatcher, and the open and window checks run there on re-entry.
            if (!this.CheckAccess() || (IsOpen && _secHelper.IsWindowAlive()))
            {
                if (this.CheckAccess())
                {
                    if (_popupRoot.Value != null)
                    {
                        // Each pass starts from the requested side unless KeepLeftRightAfterFlip
                        // keeps a flip chosen in an earlier pass.
                        if (!KeepLeftRightAfterFlip)
                        {
                            DropOpposite = false;
                        }
                        // Absolute positioning never flips, so CurrentPlacement simply follows
                        // Placement and the event fires only on a real change.
                        if (UseAbsolutePositioning)
                        {
                            if (CurrentPlacement != Placement)
                            {
                                CurrentPlacement = Placement;
                                OnPlacementChanged();
                            }
                            RepositionAbsoluteInternal();
                        }
                        else
                        {
                            PlacementMode currentPlacement;
                            Vector previousTranslation;
                            // Both properties are set before any event fires, so handlers see
                            // consistent values. The out value from TryRepositionInternal is
                            // stored into NudgedTranslation.
                            if (TryRepositionInternal(out currentPlacement, out previousTranslation))
                            {
                                var oldPlacement = CurrentPlacement;
                                var oldTranslation = NudgedTranslation;
                                CurrentPlacement = currentPlacement;
                                NudgedTranslation = previousTranslation;
                                // Only one event is raised per pass: a placement change takes
                                // precedence over a nudge change.
                                if (CurrentPlacement != oldPlacement)
                                {
                                    OnPlacementChanged();
                                }
                                else if (oldTranslation != previousTranslation)
                                {
                                    OnNudgedTranslationChanged();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Re-enters Reposition on the UI thread at Normal priority. The open and
                    // window checks then run there.
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new System.Windows.Threading.DispatcherOperationCallback((object obj) =>
                    {
                        Reposition();
                        return null;
                    }), null);
                }
            }
        }
    }
}

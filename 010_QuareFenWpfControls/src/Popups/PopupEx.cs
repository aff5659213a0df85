/*
 * Extends the WPF Popup so it places its own window. It reaches Popup's non-public fields,
 * properties and methods through reflection handles gathered once in the static constructor, and
 * it overrides the metadata of PlacementTarget, the two offsets, Child and Placement so that their
 * changes run through its own callbacks. Opening, a resize of the popup window, a change of
 * offset, child or placement, and the target moving or changing visibility all end in Reposition.
 * Reposition either computes a fixed spot from the target's size, or scores pairings of target and
 * child corners by how much of the child lands on screen, nudges the winner back onto the monitor
 * and moves the window there. The side actually used and the nudge are published through
 * CurrentPlacement, NudgedTranslation and two events.
 */
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using QuareFen;
using QuareFen.Wpf.Controls.Popups.Helpers;
using QuareFen.Wpf.Controls.Popups.Wrappers;
using QuareFen.Wpf.Windows.FrameworkFork;
using OfficeSuite.Framework.Wpf;

namespace QuareFen.Wpf.Controls.Popups
{
	/// <summary>
	/// Derived popups can change the probed child size and the anchor offset through GetChildSize
	/// and GetPlacementOffset, and they can react through the virtual On... hooks.
	/// </summary>
	public class PopupEx : Popup
	{
		/// <summary>
		/// Each value is a distinct power of two, so several flags can be combined in one
		/// BitVector32 mask.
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
		/// Popup's own metadata for five properties, captured before the overrides so the static
		/// callbacks below can still forward to Popup's original change callbacks.
		/// </summary>
		private static PropertyMetadata placementTargetPropertyMetadata;

		private static PropertyMetadata horizontalOffsetPropertyMetadata;

		private static PropertyMetadata verticalOffsetPropertyMetadata;

		private static PropertyMetadata childPropertyMetadata;

		private static PropertyMetadata placementPropertyMetadata;

		private static FieldInfo placementTargetField;

		/// <summary>
		/// Slack used when comparing visible areas, sizes and unit-vector components, so that
		/// floating-point noise cannot decide between two placements.
		/// </summary>
		private const double Tolerance = 0.01;

		/// <summary>
		/// Handles onto Popup's non-public members, looked up by name once in the static
		/// constructor; every access below goes through them.
		/// </summary>
		private static readonly FieldInfo popupRootFieldInfo;

		private static readonly FieldInfo secHelperFieldInfo;

		private static readonly FieldInfo positionInfoFieldInfo;

		private static readonly FieldInfo cacheValidFieldInfo;

		private static readonly PropertyInfo isTransparentPropertyInfo;

		private static readonly PropertyInfo dropOppositePropertyInfo;

		private static readonly PropertyInfo animateFromRightPropertyInfo;

		private static readonly PropertyInfo animateFromBottomPropertyInfo;

		private static readonly MethodInfo getMouseRectMethodInfo;

		private static readonly MethodInfo onWindowResizeMethodInfo;

		private static readonly MethodInfo pushTextRenderingModeMethodInfo;

		/// <summary>
		/// Origin of the placement target inside its visual root at the last layout check.
		/// PlacementTarget_LayoutUpdated compares against it, so Reposition is queued only when the
		/// target actually moved.
		/// </summary>
		private Point lastRelativePlacement;

		/// <summary>
		/// Distance, in device-independent units, that the last search moved the popup to keep it
		/// on screen; it is zero when no clamping was needed.
		/// </summary>
		public static readonly DependencyProperty NudgedTranslationProperty;

		/// <summary>
		/// Only this class and derived ones can set CurrentPlacement, through this key, to the side
		/// the search actually chose; that side can differ from Placement after a flip.
		/// </summary>
		private static readonly DependencyPropertyKey CurrentPlacementPropertyKey;

		public static readonly DependencyProperty CurrentPlacementProperty;

		public static readonly DependencyProperty UseSystemMenuDropAlignmentParameterProperty;

		public static readonly DependencyProperty UseLegacyBottomLeftRightInterestPointsProperty;

		public static readonly DependencyProperty UseLegacyOppositePlacementOnlyProperty;

		public static readonly DependencyProperty SurpassOffScreenNudgeProperty;

		public static readonly DependencyProperty KeepLeftRightAfterFlipProperty;

		public static readonly DependencyProperty UseAbsolutePositioningProperty;

		public static readonly DependencyProperty OpenAtMouseProperty;

		public static readonly DependencyProperty UseFlowDirectionInAbsolutePositionProperty;

		/// <summary>
		/// Popup's private BitVector32, read and written by reflection. BitVector32 is a struct, so
		/// the getter returns a copy: to change a flag, read the value, modify the copy and assign
		/// it back.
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

		/// <summary>
		/// A fresh wrapper around Popup's private helper is built on each access, so longer methods
		/// read it once into a local.
		/// </summary>
		private PopupSecurityHelperWrapper _secHelper => new PopupSecurityHelperWrapper(secHelperFieldInfo.GetValue(this));

		internal PopupRootWrapper _popupRoot => new PopupRootWrapper(popupRootFieldInfo.GetValue(this));

		/// <summary>
		/// Wraps Popup's private position record. The setter stores the wrapped instance back into
		/// the field, which is how GetPlacementTargetInterestPoints installs a new record.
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
		/// Window holding the placement target. It is refreshed when the target changes and on each
		/// of the target's layout passes.
		/// </summary>
		public Window PlacementTargetWindow { get; private set; }

		public event EventHandler<PlacementChangedEventArgs> PlacementChanged;

		public event EventHandler<NudgedTranslationChangedEventArgs> NudgedTranslationChanged;

		public Vector NudgedTranslation
		{
			get
			{
				return (Vector)GetValue(NudgedTranslationProperty);
			}
			set
			{
				SetValue(NudgedTranslationProperty, value);
			}
		}

		public PlacementMode CurrentPlacement
		{
			get
			{
				return (PlacementMode)GetValue(CurrentPlacementProperty);
			}
			protected set
			{
				SetValue(CurrentPlacementPropertyKey, value);
			}
		}

		public bool UseSystemMenuDropAlignmentParameter
		{
			get
			{
				return (bool)GetValue(UseSystemMenuDropAlignmentParameterProperty);
			}
			set
			{
				SetValue(UseSystemMenuDropAlignmentParameterProperty, value);
			}
		}

		public bool UseLegacyBottomLeftRightInterestPoints
		{
			get
			{
				return (bool)GetValue(UseLegacyBottomLeftRightInterestPointsProperty);
			}
			set
			{
				SetValue(UseLegacyBottomLeftRightInterestPointsProperty, value);
			}
		}

		public bool UseLegacyOppositePlacementOnly
		{
			get
			{
				return (bool)GetValue(UseLegacyOppositePlacementOnlyProperty);
			}
			set
			{
				SetValue(UseLegacyOppositePlacementOnlyProperty, value);
			}
		}

		public bool SurpassOffScreenNudge
		{
			get
			{
				return (bool)GetValue(SurpassOffScreenNudgeProperty);
			}
			set
			{
				SetValue(SurpassOffScreenNudgeProperty, value);
			}
		}

		public bool KeepLeftRightAfterFlip
		{
			get
			{
				return (bool)GetValue(KeepLeftRightAfterFlipProperty);
			}
			set
			{
				SetValue(KeepLeftRightAfterFlipProperty, value);
			}
		}

		public bool UseAbsolutePositioning
		{
			get
			{
				return (bool)GetValue(UseAbsolutePositioningProperty);
			}
			set
			{
				SetValue(UseAbsolutePositioningProperty, value);
			}
		}

		public bool OpenAtMouse
		{
			get
			{
				return (bool)GetValue(OpenAtMouseProperty);
			}
			set
			{
				SetValue(OpenAtMouseProperty, value);
			}
		}

		public bool UseFlowDirectionInAbsolutePosition
		{
			get
			{
				return (bool)GetValue(UseFlowDirectionInAbsolutePositionProperty);
			}
			set
			{
				SetValue(UseFlowDirectionInAbsolutePositionProperty, value);
			}
		}

		/// <summary>
		/// Order matters here: the base metadata must be captured with GetMetadata(typeof(Popup))
		/// before OverrideMetadata runs for PopupEx. The overrides keep Popup's default values, so
		/// only the change callbacks differ.
		/// </summary>
		static PopupEx()
		{
			placementTargetField = typeof(Popup).GetField("PlacementTargetProperty", BindingFlags.Static | BindingFlags.Public);
			popupRootFieldInfo = typeof(Popup).GetField("_popupRoot", BindingFlags.Instance | BindingFlags.NonPublic);
			secHelperFieldInfo = typeof(Popup).GetField("_secHelper", BindingFlags.Instance | BindingFlags.NonPublic);
			positionInfoFieldInfo = typeof(Popup).GetField("_positionInfo", BindingFlags.Instance | BindingFlags.NonPublic);
			cacheValidFieldInfo = typeof(Popup).GetField("_cacheValid", BindingFlags.Instance | BindingFlags.NonPublic);
			isTransparentPropertyInfo = typeof(Popup).GetProperty("IsTransparent", BindingFlags.Instance | BindingFlags.NonPublic);
			dropOppositePropertyInfo = typeof(Popup).GetProperty("DropOpposite", BindingFlags.Instance | BindingFlags.NonPublic);
			animateFromRightPropertyInfo = typeof(Popup).GetProperty("AnimateFromRight", BindingFlags.Instance | BindingFlags.NonPublic);
			animateFromBottomPropertyInfo = typeof(Popup).GetProperty("AnimateFromBottom", BindingFlags.Instance | BindingFlags.NonPublic);
			getMouseRectMethodInfo = typeof(Popup).GetMethod("GetMouseRect", BindingFlags.Instance | BindingFlags.NonPublic);
			onWindowResizeMethodInfo = typeof(Popup).GetMethod("OnWindowResize", BindingFlags.Instance | BindingFlags.NonPublic);
			pushTextRenderingModeMethodInfo = typeof(Popup).GetMethod("pushTextRenderingMode", BindingFlags.Instance | BindingFlags.NonPublic);
			NudgedTranslationProperty = DependencyProperty.Register("NudgedTranslation", typeof(Vector), typeof(PopupEx), new PropertyMetadata(default(Vector)));
			CurrentPlacementPropertyKey = DependencyProperty.RegisterReadOnly("CurrentPlacement", typeof(PlacementMode), typeof(PopupEx), new FrameworkPropertyMetadata(PlacementMode.Bottom, FrameworkPropertyMetadataOptions.None));
			CurrentPlacementProperty = CurrentPlacementPropertyKey.DependencyProperty;
			UseSystemMenuDropAlignmentParameterProperty = DependencyProperty.Register("UseSystemMenuDropAlignmentParameter", typeof(bool), typeof(PopupEx), new PropertyMetadata(false));
			UseLegacyBottomLeftRightInterestPointsProperty = DependencyProperty.Register("UseLegacyBottomLeftRightInterestPoints", typeof(bool), typeof(PopupEx), new PropertyMetadata(false));
			UseLegacyOppositePlacementOnlyProperty = DependencyProperty.Register("UseLegacyOppositePlacementOnly", typeof(bool), typeof(PopupEx), new PropertyMetadata(false));
			SurpassOffScreenNudgeProperty = DependencyProperty.Register("SurpassOffScreenNudge", typeof(bool), typeof(PopupEx), new PropertyMetadata(false));
			KeepLeftRightAfterFlipProperty = DependencyProperty.Register("KeepLeftRightAfterFlip", typeof(bool), typeof(PopupEx), new PropertyMetadata(false));
			UseAbsolutePositioningProperty = DependencyProperty.Register("UseAbsolutePositioning", typeof(bool), typeof(PopupEx), new PropertyMetadata(false));
			OpenAtMouseProperty = DependencyProperty.Register("OpenAtMouse", typeof(bool), typeof(PopupEx), new PropertyMetadata(false));
			UseFlowDirectionInAbsolutePositionProperty = DependencyProperty.Register("UseFlowDirectionInAbsolutePosition", typeof(bool), typeof(PopupEx), new PropertyMetadata(false));
			placementTargetPropertyMetadata = Popup.PlacementTargetProperty.GetMetadata(typeof(Popup));
			horizontalOffsetPropertyMetadata = Popup.HorizontalOffsetProperty.GetMetadata(typeof(Popup));
			verticalOffsetPropertyMetadata = Popup.VerticalOffsetProperty.GetMetadata(typeof(Popup));
			childPropertyMetadata = Popup.ChildProperty.GetMetadata(typeof(Popup));
			placementPropertyMetadata = Popup.PlacementProperty.GetMetadata(typeof(Popup));
			// The PlacementTarget override chains to Popup's callback for every object. The
			// offset, Child and Placement overrides call Popup's callback only for objects that
			// are not PopupEx, and this class's own handling replaces it.
			Popup.PlacementTargetProperty.OverrideMetadata(typeof(PopupEx), new FrameworkPropertyMetadata(null, OnPlacementTargetChanged));
			Popup.HorizontalOffsetProperty.OverrideMetadata(typeof(PopupEx), new FrameworkPropertyMetadata(horizontalOffsetPropertyMetadata.DefaultValue, OnOffsetChanged));
			Popup.VerticalOffsetProperty.OverrideMetadata(typeof(PopupEx), new FrameworkPropertyMetadata(verticalOffsetPropertyMetadata.DefaultValue, OnOffsetChanged));
			Popup.ChildProperty.OverrideMetadata(typeof(PopupEx), new FrameworkPropertyMetadata(childPropertyMetadata.DefaultValue, OnChildChanged));
			Popup.PlacementProperty.OverrideMetadata(typeof(PopupEx), new FrameworkPropertyMetadata(placementPropertyMetadata.DefaultValue, OnPlacementPropertyChanged));
		}

		/// <summary>
		/// Moves the visibility and layout listeners from the old target to the new one and records
		/// the new target's window.
		/// </summary>
		protected virtual void OnPlacementTargetChanged(FrameworkElement oldTarget, FrameworkElement newTarget)
		{
			if (oldTarget != null)
			{
				((UIElement)oldTarget).IsVisibleChanged -= PlacementTarget_IsVisibleChanged;
				((UIElement)oldTarget).LayoutUpdated -= PlacementTarget_LayoutUpdated;
			}
			if (newTarget != null)
			{
				((UIElement)newTarget).IsVisibleChanged += PlacementTarget_IsVisibleChanged;
				((UIElement)newTarget).LayoutUpdated += PlacementTarget_LayoutUpdated;
				PlacementTargetWindow = Window.GetWindow(newTarget);
				// When the new target's visibility differs from the old one's, a synthetic
				// visibility change is raised, so the child is shown or hidden to match the new
				// target at once rather than at its next visibility change.
				if (oldTarget != null && ((UIElement)oldTarget).IsVisible != ((UIElement)newTarget).IsVisible)
				{
					PlacementTarget_IsVisibleChanged(newTarget, new DependencyPropertyChangedEventArgs(UIElement.IsVisibleProperty, ((UIElement)oldTarget).IsVisible, ((UIElement)newTarget).IsVisible));
				}
			}
			// The popup root is asked to measure again because its layout may depend on the
			// target.
			_popupRoot?.InvalidateMeasure();
		}

		/// <summary>
		/// Popup's callback runs first, so Popup's own handling of the new target is done before
		/// the virtual hook sees it.
		/// </summary>
		private static void OnPlacementTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			placementTargetPropertyMetadata.PropertyChangedCallback(d, e);
			if (d is PopupEx popupEx)
			{
				popupEx.OnPlacementTargetChanged(e.OldValue as FrameworkElement, e.NewValue as FrameworkElement);
			}
		}

		/// <summary>
		/// LayoutUpdated fires after every layout pass, including passes that do not touch the
		/// target. This handler therefore compares the target's origin in its visual root with the
		/// last one and queues Reposition only on a change. Example: the origin moving from (10,20)
		/// to (10,60) queues one Reposition and stores (10,60).
		/// </summary>
		protected virtual void PlacementTarget_LayoutUpdated(object sender, EventArgs e)
		{
			PlacementTargetWindow = Window.GetWindow(base.PlacementTarget);
			if (base.IsOpen && base.Child?.Visibility == Visibility.Visible)
			{
				Visual visualRoot = base.PlacementTarget.GetVisualRoot();
				if (visualRoot != null)
				{
					Point point = base.PlacementTarget.TransformToAncestor(visualRoot).Transform(new Point(0.0, 0.0));
					if (point != lastRelativePlacement)
					{
						// Queued on the application dispatcher rather than run inline, so the move
						// happens after the current layout pass has finished.
						Application.Current.Dispatcher.InvokeAsync(Reposition);
						lastRelativePlacement = point;
					}
				}
				else
				{
					// A target with no visual root has left the visual tree, so the popup closes
					// instead of being positioned.
					base.IsOpen = false;
				}
			}
		}

		/// <summary>
		/// Keeps the child Hidden, which keeps its size, while the target is invisible or missing.
		/// When the target becomes visible, the child is shown and repositioned; Reposition does
		/// nothing while the child is not Visible.
		/// </summary>
		protected virtual void OnPlacementTargetIsVisibleChanged()
		{
			if (base.Child != null)
			{
				if (base.PlacementTarget?.IsVisible ?? false)
				{
					base.Child.Visibility = Visibility.Visible;
					Reposition();
				}
				else
				{
					base.Child.Visibility = Visibility.Hidden;
				}
			}
		}

		private void PlacementTarget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			OnPlacementTargetIsVisibleChanged();
		}

		/// <summary>
		/// Empty hooks called after the Reposition that an offset change triggers. Derived popups
		/// override them.
		/// </summary>
		protected virtual void OnHorizontalOffsetChanged(double newValue)
		{
		}

		protected virtual void OnVerticalOffsetChanged(double newValue)
		{
		}

		/// <summary>
		/// For a PopupEx, an offset change only repositions and calls the matching hook. Popup's
		/// own offset callback is forwarded only for other objects.
		/// </summary>
		private static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is PopupEx popupEx)
			{
				popupEx.Reposition();
				if (e.Property == Popup.HorizontalOffsetProperty)
				{
					popupEx.OnHorizontalOffsetChanged((double)e.NewValue);
				}
				else if (e.Property == Popup.VerticalOffsetProperty)
				{
					popupEx.OnVerticalOffsetChanged((double)e.NewValue);
				}
			}
			else if (e.Property == Popup.HorizontalOffsetProperty)
			{
				horizontalOffsetPropertyMetadata.PropertyChangedCallback(d, e);
			}
			else if (e.Property == Popup.VerticalOffsetProperty)
			{
				verticalOffsetPropertyMetadata.PropertyChangedCallback(d, e);
			}
		}

		/// <summary>
		/// Replaces Popup's child handling. The root's child is swapped only when a root exists and
		/// the popup is open or the root already holds a child. The logical tree is updated so the
		/// new child hangs under the popup, and the position and text rendering mode are refreshed
		/// for the new content.
		/// </summary>
		private static void OnChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is PopupEx popupEx)
			{
				UIElement oldChild = (UIElement)e.OldValue;
				UIElement newChild = (UIElement)e.NewValue;
				if ((FrameworkElement)popupEx._popupRoot != null && (popupEx.IsOpen || popupEx._popupRoot.Child != null))
				{
					popupEx._popupRoot.Child = newChild;
				}
				popupEx.RemoveLogicalChild(oldChild);
				popupEx.AddLogicalChild(newChild);
				popupEx.Reposition();
				popupEx.pushTextRenderingMode();
			}
			else
			{
				childPropertyMetadata.PropertyChangedCallback(d, e);
			}
		}

		/// <summary>
		/// A Placement change on a PopupEx starts a fresh search at once.
		/// </summary>
		private static void OnPlacementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is PopupEx popupEx)
			{
				popupEx.Reposition();
			}
			else
			{
				placementPropertyMetadata.PropertyChangedCallback(d, e);
			}
		}

		/// <summary>
		/// These four expose Popup's non-public properties through reflection. Reposition resets
		/// DropOpposite unless KeepLeftRightAfterFlip is set. The search writes AnimateFromRight
		/// and AnimateFromBottom from the child corner it anchored.
		/// </summary>
		public bool IsTransparent
		{
			get
			{
				return (bool)isTransparentPropertyInfo.GetValue(this);
			}
			set
			{
				isTransparentPropertyInfo.SetValue(this, value);
			}
		}

		public bool DropOpposite
		{
			get
			{
				return (bool)dropOppositePropertyInfo.GetValue(this);
			}
			set
			{
				dropOppositePropertyInfo.SetValue(this, value);
			}
		}

		public bool AnimateFromBottom
		{
			get
			{
				return (bool)animateFromBottomPropertyInfo.GetValue(this);
			}
			set
			{
				animateFromBottomPropertyInfo.SetValue(this, value);
			}
		}

		public bool AnimateFromRight
		{
			get
			{
				return (bool)animateFromRightPropertyInfo.GetValue(this);
			}
			set
			{
				animateFromRightPropertyInfo.SetValue(this, value);
			}
		}

		/// <summary>
		/// Runs after Popup has opened its window. It hides the child if the target is already
		/// invisible, then takes over the popup window's AutoResized event from Popup.
		/// </summary>
		protected override void OnOpened(EventArgs e)
		{
			base.OnOpened(e);
			if (base.PlacementTarget != null && !base.PlacementTarget.IsVisible)
			{
				OnPlacementTargetIsVisibleChanged();
			}
			// A delegate bound to Popup's private OnWindowResize. Delegates compare equal by
			// target and method, so removing this one detaches the handler Popup added, and
			// Window_AutoResized takes its place.
			AutoResizedEventHandler autoResizedEventHandler = (AutoResizedEventHandler)Delegate.CreateDelegate(typeof(AutoResizedEventHandler), this, onWindowResizeMethodInfo);
#pragma warning disable CS0618 // Type or member is obsolete
			HwndSource window;
			if ((window = _secHelper.Window) != null)
			{
				window.AutoResized -= autoResizedEventHandler;
				window.AutoResized += Window_AutoResized;
				// Disposed unhooks both handlers from the HwndSource once its window is gone.
				window.Disposed += PopupWindow_Disposed;
				// The diagonal of the device transform is the DPI scale, for example 1.5 at 144
				// DPI. The nudge and OpenAtMouse math use it to turn device-pixel distances back
				// into device-independent units.
				Matrix transformToDevice = window.CompositionTarget.TransformToDevice;
				scaleFactorX = transformToDevice.M11;
				scaleFactorY = transformToDevice.M22;
			}
#pragma warning restore CS0618 // Type or member is obsolete

			Reposition();
		}

		protected virtual void PopupWindow_Disposed(object sender, EventArgs e)
		{
			if (sender is HwndSource hwndSource)
			{
				hwndSource.AutoResized -= Window_AutoResized;
				hwndSource.Disposed -= PopupWindow_Disposed;
			}
		}

		/// <summary>
		/// Repositions only when the size the window reports differs from the stored one. The new
		/// size is stored first, so a repeated event with the same size is ignored.
		/// </summary>
		protected virtual void Window_AutoResized(object sender, AutoResizedEventArgs e)
		{
			if (_positionInfo == null)
			{
				throw new NullReferenceException(new NullReferenceException().Message);
			}
			if (e.Size != _positionInfo.ChildSize)
			{
				_positionInfo.ChildSize = e.Size;
				Reposition();
			}
		}

		/// <summary>
		/// Calls Popup's private GetMouseRect for the given mode through reflection. Mouse
		/// placement and OpenAtMouse use it, and its result is cached in the position record.
		/// </summary>
		public Rect GetMouseRect(PlacementMode placementMode)
		{
			return (Rect)getMouseRectMethodInfo.Invoke(this, new object[1] { placementMode });
		}

		/// <summary>
		/// Runs Popup's private text rendering step through reflection; OnChildChanged calls it
		/// after swapping the child.
		/// </summary>
		public void pushTextRenderingMode()
		{
			pushTextRenderingModeMethodInfo.Invoke(this, null);
		}

		/// <summary>
		/// Climbs VisualTreeHelper parents until none is left and returns the topmost object, or
		/// null if that object is not a Visual.
		/// </summary>
		private static Visual GetRootVisual(Visual child)
		{
			DependencyObject parent;
			DependencyObject dependencyObject = child;
			for (; (parent = VisualTreeHelper.GetParent(dependencyObject)) != null; dependencyObject = parent)
			{
			}
			return dependencyObject as Visual;
		}
		/// <summary>
		/// DPI scale of the popup window, captured in OnOpened; it stays 1.0 until then.
		/// </summary>
		private double scaleFactorX = 1.0;

		private double scaleFactorY = 1.0;
		/// <summary>
		/// Returns the PlacementTarget, or, when none is set, the 2D visual containing the popup's
		/// visual parent. The result is null when the popup has no parent.
		/// </summary>
		private Visual GetTarget()
		{
			Visual visual = base.PlacementTarget;
			if (visual == null)
			{
				DependencyObject parent = VisualTreeHelper.GetParent(this);
				visual = parent?.GetContainingVisual2D();
			}
			return visual;
		}

		/// <summary>
		/// Finds the monitor for boundingBox. Menus, tooltips and popups templated by a MenuItem
		/// use the monitor's work area when point p lies inside it; any other popup, or a p outside
		/// the work area, uses the whole monitor rectangle. If no monitor or monitor info is found,
		/// the result is a zero rectangle at 0,0, and every candidate then scores zero visible
		/// area.
		/// </summary>
		private Rect GetScreenBounds(Rect boundingBox, Point p)
		{
			RECT rcWork = new RECT(0, 0, 0, 0);
			RECT boundingRect = PointUtil.FromRect(boundingBox);
			IntPtr monitor = SafeNativeMethods.MonitorFromRect(ref boundingRect, 2);
			if (monitor != IntPtr.Zero)
			{
				NativeMethods.MONITORINFOEX monitorInfo = new NativeMethods.MONITORINFOEX();
				monitorInfo.cbSize = Marshal.SizeOf(typeof(NativeMethods.MONITORINFOEX));
				if (SafeNativeMethods.TryGetMonitorInfo(new HandleRef(null, monitor), monitorInfo))
				{
					if ((base.Child is MenuBase || base.Child is ToolTip || base.TemplatedParent is MenuItem) && p.X >= (double)monitorInfo.rcWork.Left && p.X <= (double)monitorInfo.rcWork.Right && p.Y >= (double)monitorInfo.rcWork.Top && p.Y <= (double)monitorInfo.rcWork.Bottom)
					{
						rcWork = monitorInfo.rcWork;
					}
					else
					{
						rcWork = monitorInfo.rcMonitor;
					}
				}
			}
			return PointUtil.ToRect(rcWork);
		}

		/// <summary>
		/// Gives how many pairings the search tries for a mode. Mouse tries below and then above.
		/// Bottom and Top try four, or only two under UseLegacyOppositePlacementOnly. Left and
		/// Right try four, or two when only the legacy opposite flag is set. Custom gives zero, so
		/// the loop is skipped, and Absolute, Relative and Center try just the first pairing.
		/// </summary>
		private int GetNumberOfCombinations(PlacementMode placement)
		{
			switch (placement)
			{
			case PlacementMode.Mouse:
				return 2;
			case PlacementMode.Bottom:
			case PlacementMode.Top:
				if (UseLegacyOppositePlacementOnly)
				{
					return 2;
				}
				return 4;
			case PlacementMode.Right:
			case PlacementMode.Left:
				if (UseLegacyBottomLeftRightInterestPoints)
				{
					return 4;
				}
				if (UseLegacyOppositePlacementOnly)
				{
					return 2;
				}
				return 4;
			case PlacementMode.AbsolutePoint:
			case PlacementMode.RelativePoint:
			case PlacementMode.MousePoint:
				return 4;
			case PlacementMode.Custom:
				return 0;
			default:
				return 1;
			}
		}

		/// <summary>
		/// Returns candidate i for a mode: which target corner meets which child corner, the side
		/// the pairing stands for, and through axis whether that side lies along the horizontal or
		/// the vertical. For Mouse, Bottom and Top, index 0 is the requested side, index 1 its
		/// opposite, and 2 and 3 the perpendicular sides when those are allowed.
		/// </summary>
		private PointCombination GetPointCombination(PlacementMode placement, int i, out PopupPrimaryAxis axis, bool dropOpposite)
		{
			// Right alignment is used only when the property asks for it and the system menu drop
			// alignment setting is on. It takes corners from the right edges, so Bottom's first
			// pairing uses BottomRight and TopRight instead of BottomLeft and TopLeft.
			bool rightAligned = UseSystemMenuDropAlignmentParameter && SystemParameters.MenuDropAlignment;
			switch (placement)
			{
			case PlacementMode.Mouse:
				axis = PopupPrimaryAxis.Horizontal;
				if (rightAligned)
				{
					if (i == 0)
					{
						return new PointCombination(InterestPoint.BottomRight, InterestPoint.TopRight, PlacementMode.Bottom);
					}
					if (i == 1)
					{
						return new PointCombination(InterestPoint.TopRight, InterestPoint.BottomRight, PlacementMode.Top);
					}
				}
				else
				{
					if (i == 0)
					{
						return new PointCombination(InterestPoint.BottomLeft, InterestPoint.TopLeft, PlacementMode.Bottom);
					}
					if (i == 1)
					{
						return new PointCombination(InterestPoint.TopLeft, InterestPoint.BottomLeft, PlacementMode.Top);
					}
				}
				break;
			case PlacementMode.Bottom:
				axis = PopupPrimaryAxis.Horizontal;
				if (rightAligned)
				{
					if (i == 0)
					{
						return new PointCombination(InterestPoint.BottomRight, InterestPoint.TopRight, PlacementMode.Bottom);
					}
					if (i == 1)
					{
						return new PointCombination(InterestPoint.TopRight, InterestPoint.BottomRight, PlacementMode.Top);
					}
					// Perpendicular pairings are offered only when the legacy opposite-only mode
					// is off. They put the child beside the target with their top edges aligned.
					if (!UseLegacyOppositePlacementOnly)
					{
						axis = PopupPrimaryAxis.Vertical;
						if (i == 2)
						{
							return new PointCombination(InterestPoint.TopLeft, InterestPoint.TopRight, PlacementMode.Left);
						}
						if (i == 3)
						{
							return new PointCombination(InterestPoint.TopRight, InterestPoint.TopLeft, PlacementMode.Right);
						}
					}
				}
				else
				{
					if (i == 0)
					{
						return new PointCombination(InterestPoint.BottomLeft, InterestPoint.TopLeft, PlacementMode.Bottom);
					}
					if (i == 1)
					{
						return new PointCombination(InterestPoint.TopLeft, InterestPoint.BottomLeft, PlacementMode.Top);
					}
					// Same as the right-aligned branch, but Right is tried before Left.
					if (!UseLegacyOppositePlacementOnly)
					{
						axis = PopupPrimaryAxis.Vertical;
						if (i == 2)
						{
							return new PointCombination(InterestPoint.TopRight, InterestPoint.TopLeft, PlacementMode.Right);
						}
						// Any index from 3 upward lands here and gives the Left pairing.
						return new PointCombination(InterestPoint.TopLeft, InterestPoint.TopRight, PlacementMode.Left);
					}
				}
				break;
			case PlacementMode.Top:
				axis = PopupPrimaryAxis.Horizontal;
				if (rightAligned)
				{
					if (i == 0)
					{
						return new PointCombination(InterestPoint.TopRight, InterestPoint.BottomRight, PlacementMode.Top);
					}
					if (i == 1)
					{
						return new PointCombination(InterestPoint.BottomRight, InterestPoint.TopRight, PlacementMode.Bottom);
					}
					if (!UseLegacyOppositePlacementOnly)
					{
						axis = PopupPrimaryAxis.Vertical;
						if (i == 2)
						{
							return new PointCombination(InterestPoint.BottomLeft, InterestPoint.BottomRight, PlacementMode.Left);
						}
						if (i == 3)
						{
							return new PointCombination(InterestPoint.BottomRight, InterestPoint.BottomLeft, PlacementMode.Right);
						}
					}
				}
				else
				{
					if (i == 0)
					{
						return new PointCombination(InterestPoint.TopLeft, InterestPoint.BottomLeft, PlacementMode.Top);
					}
					if (i == 1)
					{
						return new PointCombination(InterestPoint.BottomLeft, InterestPoint.TopLeft, PlacementMode.Bottom);
					}
					if (!UseLegacyOppositePlacementOnly)
					{
						axis = PopupPrimaryAxis.Vertical;
						if (i == 2)
						{
							return new PointCombination(InterestPoint.BottomRight, InterestPoint.BottomLeft, PlacementMode.Right);
						}
						if (i == 3)
						{
							return new PointCombination(InterestPoint.BottomLeft, InterestPoint.BottomRight, PlacementMode.Left);
						}
					}
				}
				break;
			case PlacementMode.Right:
			case PlacementMode.Left:
				axis = PopupPrimaryAxis.Vertical;
				// For Left and Right, DropOpposite counts as right alignment, which swaps the side
				// tried first: Right with DropOpposite set starts with the Left pairing. Under
				// UseLegacyBottomLeftRightInterestPoints, one side's two pairings come first,
				// top-aligned and then bottom-aligned, and the other side's two follow, so index 2
				// or more means the side flipped.
				rightAligned = rightAligned || dropOpposite;
				if ((rightAligned && placement == PlacementMode.Right) || (!rightAligned && placement == PlacementMode.Left))
				{
					if (UseLegacyBottomLeftRightInterestPoints)
					{
						if (i == 0)
						{
							return new PointCombination(InterestPoint.TopLeft, InterestPoint.TopRight, PlacementMode.Left);
						}
						if (i == 1)
						{
							return new PointCombination(InterestPoint.BottomLeft, InterestPoint.BottomRight, PlacementMode.Left);
						}
						if (i == 2)
						{
							return new PointCombination(InterestPoint.TopRight, InterestPoint.TopLeft, PlacementMode.Right);
						}
						if (i == 3)
						{
							return new PointCombination(InterestPoint.BottomRight, InterestPoint.BottomLeft, PlacementMode.Right);
						}
					}
					else
					{
						if (i == 0)
						{
							return new PointCombination(InterestPoint.TopLeft, InterestPoint.TopRight, PlacementMode.Left);
						}
						if (i == 1)
						{
							return new PointCombination(InterestPoint.TopRight, InterestPoint.TopLeft, PlacementMode.Right);
						}
						if (!UseLegacyOppositePlacementOnly)
						{
							axis = PopupPrimaryAxis.Horizontal;
							if (i == 2)
							{
								return new PointCombination(InterestPoint.TopRight, InterestPoint.BottomRight, PlacementMode.Top);
							}
							if (i == 3)
							{
								return new PointCombination(InterestPoint.BottomRight, InterestPoint.TopRight, PlacementMode.Bottom);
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
							return new PointCombination(InterestPoint.TopRight, InterestPoint.TopLeft, PlacementMode.Right);
						}
						if (i == 1)
						{
							return new PointCombination(InterestPoint.BottomRight, InterestPoint.BottomLeft, PlacementMode.Right);
						}
						if (i == 2)
						{
							return new PointCombination(InterestPoint.TopLeft, InterestPoint.TopRight, PlacementMode.Left);
						}
						if (i == 3)
						{
							return new PointCombination(InterestPoint.BottomLeft, InterestPoint.BottomRight, PlacementMode.Left);
						}
						// Beyond index 3, the legacy branch falls through to the shared fallback
						// at the end.
						break;
					}
					if (i == 0)
					{
						return new PointCombination(InterestPoint.TopRight, InterestPoint.TopLeft, PlacementMode.Right);
					}
					if (i == 1)
					{
						return new PointCombination(InterestPoint.TopLeft, InterestPoint.TopRight, PlacementMode.Left);
					}
					if (!UseLegacyOppositePlacementOnly)
					{
						axis = PopupPrimaryAxis.Horizontal;
						if (i == 2)
						{
							return new PointCombination(InterestPoint.TopLeft, InterestPoint.BottomLeft, PlacementMode.Top);
						}
						if (i == 3)
						{
							return new PointCombination(InterestPoint.BottomLeft, InterestPoint.TopLeft, PlacementMode.Bottom);
						}
					}
				}
				break;
			// Point-style modes keep TopLeft as the first point and cycle the second through the
			// four corners, so each quadrant around the anchor gets tried. Right alignment swaps
			// the order within each pair. Relative gets only index 0, because its count is 1.
			case PlacementMode.Relative:
			case PlacementMode.AbsolutePoint:
			case PlacementMode.RelativePoint:
			case PlacementMode.MousePoint:
				axis = PopupPrimaryAxis.Horizontal;
				if (rightAligned)
				{
					if (i == 0)
					{
						return new PointCombination(InterestPoint.TopLeft, InterestPoint.TopRight, PlacementMode.Relative);
					}
					if (i == 1)
					{
						return new PointCombination(InterestPoint.TopLeft, InterestPoint.TopLeft, PlacementMode.Relative);
					}
					if (i == 2)
					{
						return new PointCombination(InterestPoint.TopLeft, InterestPoint.BottomRight, PlacementMode.Relative);
					}
					if (i == 3)
					{
						return new PointCombination(InterestPoint.TopLeft, InterestPoint.BottomLeft, PlacementMode.Relative);
					}
				}
				else
				{
					if (i == 0)
					{
						return new PointCombination(InterestPoint.TopLeft, InterestPoint.TopLeft, PlacementMode.Relative);
					}
					if (i == 1)
					{
						return new PointCombination(InterestPoint.TopLeft, InterestPoint.TopRight, PlacementMode.Relative);
					}
					if (i == 2)
					{
						return new PointCombination(InterestPoint.TopLeft, InterestPoint.BottomLeft, PlacementMode.Relative);
					}
					if (i == 3)
					{
						return new PointCombination(InterestPoint.TopLeft, InterestPoint.BottomRight, PlacementMode.Relative);
					}
				}
				break;
			// Center has a single pairing. Absolute and any mode not listed get TopLeft on
			// TopLeft.
			case PlacementMode.Center:
				axis = PopupPrimaryAxis.None;
				return new PointCombination(InterestPoint.Center, InterestPoint.Center, PlacementMode.Center);
			default:
				axis = PopupPrimaryAxis.None;
				return new PointCombination(InterestPoint.TopLeft, InterestPoint.TopLeft, PlacementMode.Absolute);
			}
			// Reached when an index has no pairing under the mode's current settings.
			return new PointCombination(InterestPoint.TopLeft, InterestPoint.TopRight, PlacementMode.Left);
		}

		/// <summary>
		/// Builds the smallest axis-aligned rectangle holding all the points and needs at least one
		/// point. Example: (0,0), (10,0), (0,5), (10,5) and (5,2.5) give x 0, y 0, width 10, height
		/// 5.
		/// </summary>
		private static Rect GetBounds(Point[] interestPoints)
		{
			double left;
			double right;
			left = right = interestPoints[0].X;
			double top;
			double bottom;
			top = bottom = interestPoints[0].Y;
			for (int i = 1; i < interestPoints.Length; i++)
			{
				double x = interestPoints[i].X;
				double y = interestPoints[i].Y;
				if (x < left)
				{
					left = x;
				}
				if (x > right)
				{
					right = x;
				}
				if (y < top)
				{
					top = y;
				}
				if (y > bottom)
				{
					bottom = y;
				}
			}
			return new Rect(left, top, right - left, bottom - top);
		}

		/// <summary>
		/// Modes whose anchor is a screen position or the mouse rather than the target element.
		/// </summary>
		private static bool IsAbsolutePlacementMode(PlacementMode placement)
		{
			switch (placement)
			{
			case PlacementMode.Absolute:
			case PlacementMode.AbsolutePoint:
			case PlacementMode.Mouse:
			case PlacementMode.MousePoint:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// The order matters: callers index this array by casting InterestPoint, and the nudge step
		/// reads indices 0, 1 and 2 directly as top-left, top-right and bottom-left.
		/// </summary>
		private static Point[] InterestPointsFromRect(Rect rect)
		{
			return new Point[5]
			{
				rect.TopLeft,
				rect.TopRight,
				rect.BottomLeft,
				rect.BottomRight,
				new Point(rect.Left + rect.Width / 2.0, rect.Top + rect.Height / 2.0)
			};
		}

		private static void SwapPoints(ref Point p1, ref Point p2)
		{
			Point point = p1;
			p1 = p2;
			p2 = point;
		}

		/// <summary>
		/// Maps a visual's coordinates into the device-pixel client coordinates of its root's
		/// window: first up to the root, then through the root's own visual transform and the
		/// device transform.
		/// </summary>
		private static GeneralTransform TransformToClient(Visual visual, Visual rootVisual)
		{
			GeneralTransformGroup generalTransformGroup = new GeneralTransformGroup();
			generalTransformGroup.Children.Add(visual.TransformToAncestor(rootVisual));
			generalTransformGroup.Children.Add(new MatrixTransform(PointUtil.GetVisualTransform(rootVisual) * PopupSecurityHelper.GetTransformToDevice(rootVisual)));
			return generalTransformGroup;
		}

		/// <summary>
		/// Returns the child's five points in device pixels relative to the popup root, built from
		/// the size GetChildSize gives for the probed placement. With no child, all five points are
		/// 0,0.
		/// </summary>
		private Point[] GetChildInterestPoints(PlacementMode placement)
		{
			UIElement child = base.Child;
			if (child == null)
			{
				return InterestPointsFromRect(default(Rect));
			}
			Point[] childPoints = InterestPointsFromRect(new Rect(default(Point), GetChildSize(placement)));
			// When the target and child flow in different directions in a target-relative mode,
			// the left and right corners are swapped. The left and right pairings then refer to
			// the edges as they appear on screen.
			if (GetTarget() is UIElement targetElement && !IsAbsolutePlacementMode(placement) && (FlowDirection)targetElement.GetValue(FrameworkElement.FlowDirectionProperty) != (FlowDirection)child.GetValue(FrameworkElement.FlowDirectionProperty))
			{
				SwapPoints(ref childPoints[0], ref childPoints[1]);
				SwapPoints(ref childPoints[2], ref childPoints[3]);
			}
			// The animation offset is subtracted before transforming, so an opening animation in
			// progress does not shift the measured points.
			Vector animationOffset = _popupRoot.AnimationOffset;
			GeneralTransform generalTransform = TransformToClient(child, (FrameworkElement)_popupRoot);
			for (int i = 0; i < 5; i++)
			{
				generalTransform.TryTransform(childPoints[i] - animationOffset, out childPoints[i]);
			}
			return childPoints;
		}

		/// <summary>
		/// The size the child is placed with while a placement is probed; a derived popup whose child
		/// changes shape with the placement (a callout's arrow) gives that shape's size.
		/// </summary>
		protected virtual Size GetChildSize(PlacementMode probingPlacement)
		{
			return base.Child?.RenderSize ?? default(Size);
		}

		/// <summary>
		/// Hook for the offset added to the target rectangle while probing. By default it returns
		/// the given width and height unchanged, so with a FrameworkElement target the offset
		/// equals the target's actual size.
		/// </summary>
		protected virtual Vector GetPlacementOffset(double referenceWidth, double referenceHeight, PlacementMode probingPlacement)
		{
			return new Vector(referenceWidth, referenceHeight);
		}

		/// <summary>
		/// A target that is not a FrameworkElement, including a missing one, uses HorizontalOffset
		/// and VerticalOffset directly.
		/// </summary>
		protected Vector GetPlacementTargetOffset(PlacementMode probingPlacement)
		{
			Vector result = default(Vector);
			if (base.PlacementTarget is FrameworkElement frameworkElement)
			{
				result = GetPlacementOffset(frameworkElement.ActualWidth, frameworkElement.ActualHeight, probingPlacement);
			}
			else
			{
				result = new Vector(base.HorizontalOffset, base.VerticalOffset);
			}
			return result;
		}

		/// <summary>
		/// Returns the target's five points in screen device pixels for one probe. Without a
		/// UIElement target, or in an absolute mode, the anchor is PlacementRectangle or the mouse
		/// rectangle moved by the placement offset. Otherwise it is a rectangle on the target,
		/// carried to the screen through the target's root window.
		/// </summary>
		private Point[] GetPlacementTargetInterestPoints(PlacementMode placement, PlacementMode probingPlacement)
		{
			// Creates the position record on first use, because the mouse rectangle below is
			// cached in it.
			if (_positionInfo == null)
			{
				_positionInfo = new PositionInfo();
			}
			Rect rect = base.PlacementRectangle;
			Point[] points;
			if (!(GetTarget() is UIElement visual) || IsAbsolutePlacementMode(placement))
			{
				Vector placementTargetOffset = GetPlacementTargetOffset(probingPlacement);
				if (placement == PlacementMode.Mouse || placement == PlacementMode.MousePoint)
				{
					// The mouse rectangle is fetched once and reused until the record is replaced,
					// so later repositions stay anchored where the popup opened rather than
					// following the pointer.
					if (_positionInfo.MouseRect == Rect.Empty)
					{
						_positionInfo.MouseRect = GetMouseRect(placement);
					}
					rect = _positionInfo.MouseRect;
				}
				else if (rect == Rect.Empty)
				{
					rect = default(Rect);
				}
				// The offset is in device-independent units and is scaled to device pixels before
				// it moves the rectangle.
				placementTargetOffset = _secHelper.GetTransformToDeviceMethodInfo().Transform(placementTargetOffset);
				rect.Offset(placementTargetOffset);
				points = InterestPointsFromRect(rect);
			}
			else
			{
				// With no PlacementRectangle, the relative modes anchor at the target's origin as
				// a zero-size rectangle, and the other modes use the target's whole rendered
				// bounds.
				if (rect == Rect.Empty)
				{
					switch (placement)
					{
					case PlacementMode.Relative:
					case PlacementMode.RelativePoint:
						rect = default(Rect);
						break;
					default:
						rect = new Rect(0.0, 0.0, visual.RenderSize.Width, visual.RenderSize.Height);
						break;
					}
				}
				Visual rootVisual = GetRootVisual(visual);
				GeneralTransform generalTransform = TransformToClient(visual, rootVisual);
				PopupSecurityHelperWrapper secHelper = _secHelper;
				Vector placementTargetOffset = GetPlacementTargetOffset(probingPlacement);
				// With OpenAtMouse, the offset comes from the distance between the cached mouse
				// point and the target's top-left on screen. That distance is converted to
				// device-independent units and doubled before GetPlacementOffset sees it. Example:
				// 150 px right and 30 px down at scale 1.5 gives 100 and 20, passed in as 200 and
				// 40.
				if (OpenAtMouse)
				{
					generalTransform.TryTransform(rect.TopLeft, out var targetTopLeft);
					if (_positionInfo.MouseRect == Rect.Empty)
					{
						_positionInfo.MouseRect = GetMouseRect(placement);
					}
					secHelper.ClientToScreen(rootVisual, _positionInfo.MouseRect.Location);
					Point targetScreenPoint = secHelper.ClientToScreen(rootVisual, targetTopLeft);
					double offsetY = _positionInfo.MouseRect.Y - targetScreenPoint.Y;
					double offsetX = _positionInfo.MouseRect.X - targetScreenPoint.X;
					offsetX /= scaleFactorX;
					offsetY /= scaleFactorY;
					placementTargetOffset = GetPlacementOffset(offsetX * 2.0, offsetY * 2.0, probingPlacement);
				}
				rect.Offset(placementTargetOffset);
				points = InterestPointsFromRect(rect);
				// Each point goes first to client device pixels and then to screen coordinates.
				for (int i = 0; i < 5; i++)
				{
					generalTransform.TryTransform(points[i], out points[i]);
					points[i] = secHelper.ClientToScreen(rootVisual, points[i]);
				}
			}
			return points;
		}

		/// <summary>
		/// Tries each pairing for Placement and keeps the one that shows most of the child on
		/// screen. Unless SurpassOffScreenNudge is set, it clamps the winner inside the monitor,
		/// then moves the popup window and reports the chosen side and the nudge. It returns true
		/// on every path.
		/// </summary>
		private bool TryRepositionInternal(out PlacementMode newPlacement, out Vector nudgedTranslation)
		{
			newPlacement = PlacementMode.Absolute;
			nudgedTranslation = new Vector(0.0, 0.0);
			Point[] targetPoints = null;
			Point[] childInterestPoints = GetChildInterestPoints(base.Placement);
			Rect screenBounds;
			Rect targetBounds = default(Rect);
			Rect childBounds = GetBounds(childInterestPoints);
			// The child's full area is the mark of a fully visible candidate and ends the search
			// early.
			double childArea = childBounds.Width * childBounds.Height;
			PositionInfo positionInfo = _positionInfo;
			// bestArea starts at -1, so the first candidate can win even with zero area when the
			// second test allows it. bestTranslation starts at the current window position, so
			// Custom, which tries no candidate, keeps the popup where it is.
			int bestIndex = -1;
			Vector bestTranslation = new Vector(positionInfo.X, positionInfo.Y);
			double bestArea = -1.0;
			PointCombination bestCombination = default(PointCombination);
			int numberOfCombinations = GetNumberOfCombinations(base.Placement);
			// The target corner used as the origin of the nudge step: top-left, or top-right in
			// right-to-left flow.
			InterestPoint originPoint = ((base.FlowDirection == FlowDirection.LeftToRight) ? InterestPoint.TopLeft : InterestPoint.TopRight);
			for (int i = 0; i < numberOfCombinations; i++)
			{
				bool dropOpposite = DropOpposite;
				PointCombination combination = GetPointCombination(base.Placement, i, out var _, dropOpposite);
				InterestPoint targetInterestPoint = combination.TargetInterestPoint;
				InterestPoint childInterestPoint = combination.ChildInterestPoint;
				// The target points are recomputed for each candidate because the offset hook
				// receives the probed side and can return different values.
				targetPoints = GetPlacementTargetInterestPoints(base.Placement, combination.Placement);
				targetBounds = GetBounds(targetPoints);
				// The translation that lands the chosen child corner on the chosen target corner.
				// The casts index arrays laid out by InterestPointsFromRect.
				Vector translation = targetPoints[(int)targetInterestPoint] - childInterestPoints[(int)childInterestPoint];
				// The anchored child corner decides the edge the opening animation starts from.
				bool animateFromRight = childInterestPoint == InterestPoint.TopRight || childInterestPoint == InterestPoint.BottomRight;
				bool animateFromBottom = childInterestPoint == InterestPoint.BottomLeft || childInterestPoint == InterestPoint.BottomRight;
				Rect placedChildBounds = Rect.Offset(childBounds, translation);
				// The monitor is chosen for each candidate from the target's bounds, with the
				// target's top-left as the point for the work-area test.
				screenBounds = GetScreenBounds(targetBounds, targetPoints[0]);
				Rect visibleBounds = Rect.Intersect(screenBounds, placedChildBounds);
				double visibleArea = ((visibleBounds != Rect.Empty) ? (visibleBounds.Width * visibleBounds.Height) : 0.0);
				// A candidate wins only if it shows more than Tolerance more area than the best so
				// far. Outside the legacy mode, a candidate showing nothing is also skipped unless
				// it keeps CurrentPlacement, so a fully off-screen probe does not flip sides.
				// Example: a 100x50 child has area 5000; candidate 0 shows 3000 and wins;
				// candidate 1 shows 5000, wins and ends the loop.
				if (!(visibleArea - bestArea > Tolerance) || (!UseLegacyOppositePlacementOnly && !(visibleArea > 0.0) && combination.Placement != CurrentPlacement))
				{
					continue;
				}
				bestIndex = i;
				bestTranslation = translation;
				bestArea = visibleArea;
				bestCombination = combination;
				AnimateFromRight = animateFromRight;
				AnimateFromBottom = animateFromBottom;
				if (Math.Abs(visibleArea - childArea) < Tolerance)
				{
					break;
				}
			}
			// With KeepLeftRightAfterFlip, ending on index 2 or higher for Left or Right toggles
			// DropOpposite, and Reposition leaves it set, so the next search starts from the
			// flipped side.
			if (bestIndex >= 2 && (base.Placement == PlacementMode.Right || base.Placement == PlacementMode.Left) && KeepLeftRightAfterFlip)
			{
				DropOpposite = !DropOpposite;
			}
			PopupSecurityHelperWrapper secHelper = _secHelper;
			Matrix transformToDevice = secHelper.GetTransformToDeviceMethodInfo();
			FrameworkElement popupRoot = (FrameworkElement)_popupRoot;
			// The child bounds are rebuilt from the popup root's rendered size in device pixels
			// and placed at the winning translation for the on-screen check.
			childBounds = new Rect((Size)transformToDevice.Transform((Point)popupRoot.RenderSize));
			childBounds.Offset(bestTranslation);
			Vector originalTranslation = bestTranslation;
			// The origin point and the target bounds are moved against the placement offset in
			// left-to-right flow, and with it in right-to-left flow, before the monitor is chosen.
			Vector placementTargetOffset = GetPlacementTargetOffset(bestCombination.Placement);
			// targetPoints is null only when no candidate ran (Custom), so the points are computed
			// here for the default combination.
			if (targetPoints == null)
			{
				targetPoints = GetPlacementTargetInterestPoints(base.Placement, bestCombination.Placement);
				targetBounds = GetBounds(targetPoints);
			}
			Point origin = targetPoints[(int)originPoint];
			if (base.FlowDirection == FlowDirection.RightToLeft)
			{
				origin.Offset(placementTargetOffset.X, placementTargetOffset.Y);
			}
			else
			{
				origin.Offset(0.0 - placementTargetOffset.X, 0.0 - placementTargetOffset.Y);
			}
			Rect originBounds = targetBounds;
			if (base.FlowDirection == FlowDirection.RightToLeft)
			{
				originBounds.Offset(placementTargetOffset.X, placementTargetOffset.Y);
			}
			else
			{
				originBounds.Offset(0.0 - placementTargetOffset.X, 0.0 - placementTargetOffset.Y);
			}
			screenBounds = GetScreenBounds(originBounds, origin);
			Rect onScreenBounds = Rect.Intersect(screenBounds, childBounds);
			// Clamping runs only when the child is cut by more than Tolerance in width or in
			// height.
			if (!SurpassOffScreenNudge && (Math.Abs(onScreenBounds.Width - childBounds.Width) > Tolerance || Math.Abs(onScreenBounds.Height - childBounds.Height) > Tolerance))
			{
				// For transparent popups, the direction of the target's top edge picks the
				// clamping axis. A horizontal edge, or a zero-length edge that gives NaN, clamps
				// left and right; a vertical edge clamps top and bottom. Opaque popups clamp on
				// both screen axes. Example: with the screen's right at 1920, a 300-wide child
				// reaching 2000 gets X = 1620.
				Point topLeft = targetPoints[0];
				Vector horizontalEdge = targetPoints[1] - topLeft;
				horizontalEdge.Normalize();
				bool isTransparent = IsTransparent;
				if (!isTransparent || double.IsNaN(horizontalEdge.Y) || Math.Abs(horizontalEdge.Y) < Tolerance)
				{
					if (childBounds.Right > screenBounds.Right)
					{
						bestTranslation.X = screenBounds.Right - childBounds.Width;
					}
					else if (childBounds.Left < screenBounds.Left)
					{
						bestTranslation.X = screenBounds.Left;
					}
				}
				else if (isTransparent && Math.Abs(horizontalEdge.X) < Tolerance)
				{
					if (childBounds.Bottom > screenBounds.Bottom)
					{
						bestTranslation.Y = screenBounds.Bottom - childBounds.Height;
					}
					else if (childBounds.Top < screenBounds.Top)
					{
						bestTranslation.Y = screenBounds.Top;
					}
				}
				// The left edge, running from bottom-left to top-left, is tested the same way: a
				// vertical edge clamps top and bottom, and a horizontal one clamps left and right.
				Point bottomLeft = targetPoints[2];
				Vector verticalEdge = topLeft - bottomLeft;
				verticalEdge.Normalize();
				if (!isTransparent || double.IsNaN(verticalEdge.X) || Math.Abs(verticalEdge.X) < Tolerance)
				{
					if (childBounds.Bottom > screenBounds.Bottom)
					{
						bestTranslation.Y = screenBounds.Bottom - childBounds.Height;
					}
					else if (childBounds.Top < screenBounds.Top)
					{
						bestTranslation.Y = screenBounds.Top;
					}
				}
				else if (isTransparent && Math.Abs(verticalEdge.Y) < Tolerance)
				{
					if (childBounds.Right > screenBounds.Right)
					{
						bestTranslation.X = screenBounds.Right - childBounds.Width;
					}
					else if (childBounds.Left < screenBounds.Left)
					{
						bestTranslation.X = screenBounds.Left;
					}
				}
			}
			// The nudge is the clamping shift in device pixels, divided by the DPI scale for
			// NudgedTranslation: a shift of -80 at scale 1.25 becomes -64.
			Vector nudge = bestTranslation - originalTranslation;
			nudgedTranslation = new Vector(nudge.X / scaleFactorX, nudge.Y / scaleFactorY);
			// Window positions are whole device pixels, and the record is written only when they
			// change.
			int x = DoubleUtil.DoubleToInt(bestTranslation.X);
			int y = DoubleUtil.DoubleToInt(bestTranslation.Y);
			if (x != _positionInfo.X || y != _positionInfo.Y)
			{
				_positionInfo.X = x;
				_positionInfo.Y = y;
			}
			// Moves the popup window to the stored position without resizing it, changing its
			// Z-order or activating it.
			NativeMethods.SetWindowPos(secHelper.Handle, new IntPtr(-2), _positionInfo.X, _positionInfo.Y, 0, 0, SWP.NOSIZE | SWP.NOZORDER | SWP.NOACTIVATE);
			newPlacement = bestCombination.Placement;
			return true;
		}

		/// <summary>
		/// Skips the search. It centres the child along the target's side named by Placement, adds
		/// the offsets, converts to screen and moves the window. It needs both the child and the
		/// target to be FrameworkElements, otherwise nothing moves. Other modes keep 0,0, the
		/// target's top-left. Example: Bottom with a 200x40 target, a 100-wide child and zero
		/// offsets gives left 50 and top 40.
		/// </summary>
		private void RepositionAbsoluteInternal()
		{
			if (!(base.Child is FrameworkElement child))
			{
				return;
			}
			if (!(base.PlacementTarget is FrameworkElement target))
			{
				return;
			}
			double placementLeft = 0.0;
			double placementTop = 0.0;
			switch (base.Placement)
			{
			case PlacementMode.Bottom:
				placementTop = target.ActualHeight + base.VerticalOffset;
				placementLeft = (target.ActualWidth - child.ActualWidth) / 2.0 + base.HorizontalOffset;
				break;
			case PlacementMode.Right:
				placementLeft = target.ActualWidth + base.HorizontalOffset;
				placementTop = (target.ActualHeight - child.ActualHeight) / 2.0 + base.VerticalOffset;
				break;
			case PlacementMode.Left:
				// Left and Top put the child before the target, so the offset is subtracted
				// together with the child's size.
				placementLeft = 0.0 - (child.ActualWidth + base.HorizontalOffset);
				placementTop = (target.ActualHeight - child.ActualHeight) / 2.0 + base.VerticalOffset;
				break;
			case PlacementMode.Top:
				placementTop = 0.0 - (child.ActualHeight + base.VerticalOffset);
				placementLeft = (target.ActualWidth - child.ActualWidth) / 2.0 + base.HorizontalOffset;
				break;
			}
			Point point = base.PlacementTarget.PointToScreen(new Point(placementLeft, placementTop));
			// With UseFlowDirectionInAbsolutePosition and right-to-left flow, the target's x axis
			// runs leftward from its right edge, which this subtraction accounts for.
			if (UseFlowDirectionInAbsolutePosition && base.FlowDirection == FlowDirection.RightToLeft)
			{
				point.X -= target.ActualWidth;
			}
			// The double-to-int casts truncate, so 120.9 becomes 120.
			NativeMethods.SetWindowPos(_secHelper.Handle, new IntPtr(-2), (int)point.X, (int)point.Y, 0, 0, SWP.NOSIZE | SWP.NOZORDER | SWP.NOACTIVATE);
		}

		/// <summary>
		/// The event carries the requested Placement, the side actually used and the current nudge.
		/// </summary>
		protected virtual void OnPlacementChanged()
		{
			this.PlacementChanged?.Invoke(this, new PlacementChangedEventArgs(base.Placement, CurrentPlacement, NudgedTranslation));
		}

		protected virtual void OnNudgedTranslationChanged()
		{
			this.NudgedTranslationChanged?.Invoke(this, new NudgedTranslationChangedEventArgs(NudgedTranslation));
		}

		/// <summary>
		/// Returns the popup root hosting the given element, found by walking up its parents, or
		/// null for null input.
		/// </summary>
		public static FrameworkElement GetPopup(DependencyObject dependencyObject)
		{
			return dependencyObject?.FindParent(PopupRootWrapper.PopupRootType) as FrameworkElement;
		}

		/// <summary>
		/// Entry point for every position update. Off the UI thread it re-queues itself at Render
		/// priority. On the UI thread it does nothing while the popup is closed, its child is not
		/// Visible or its window is gone. Otherwise it resets DropOpposite unless
		/// KeepLeftRightAfterFlip is set, then uses absolute positioning or the full search.
		/// </summary>
		public void Reposition()
		{
			if (base.CheckAccess() && (!base.IsOpen || base.Child?.Visibility != Visibility.Visible || !_secHelper.IsWindowAlive()))
			{
				return;
			}
			if (base.CheckAccess())
			{
				if (_popupRoot == null)
				{
					return;
				}
				if (!KeepLeftRightAfterFlip)
				{
					DropOpposite = false;
				}
				bool useAbsolutePositioning = UseAbsolutePositioning;
				if (useAbsolutePositioning)
				{
					IntPtr handle = _secHelper.Handle;
					// Absolute positioning needs a real window handle; without one, the full
					// search runs instead.
					useAbsolutePositioning = handle != IntPtr.Zero;
				}
				if (useAbsolutePositioning)
				{
					// In absolute mode, the current placement always equals Placement, so the
					// event fires only when Placement itself has changed.
					if (CurrentPlacement != base.Placement)
					{
						CurrentPlacement = base.Placement;
						OnPlacementChanged();
					}
					RepositionAbsoluteInternal();
				}
				else if (TryRepositionInternal(out var newPlacement, out var nudgedTranslation))
				{
					// At most one event fires per call. A side change raises PlacementChanged,
					// whose arguments also carry the nudge, and a change in the nudge alone raises
					// NudgedTranslationChanged.
					PlacementMode currentPlacement = CurrentPlacement;
					Vector previousNudgedTranslation = NudgedTranslation;
					CurrentPlacement = newPlacement;
					NudgedTranslation = nudgedTranslation;
					if (CurrentPlacement != currentPlacement)
					{
						OnPlacementChanged();
					}
					else if (previousNudgedTranslation != nudgedTranslation)
					{
						OnNudgedTranslationChanged();
					}
				}
			}
			else
			{
				base.Dispatcher.BeginInvoke(DispatcherPriority.Render, new DispatcherOperationCallback(RepositionCallback), null);
			}
		}

		/// <summary>
		/// Dispatcher callback form of Reposition, used when a call arrives off the UI thread.
		/// </summary>
		private object RepositionCallback(object state)
		{
			Reposition();
			return null;
		}
	}
}

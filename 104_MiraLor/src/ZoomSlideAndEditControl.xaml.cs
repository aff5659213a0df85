/*
 * A WPF user control shows the current zoom as a percentage label. It turns that label into an
 * editable text box, with a popup slider, when the user clicks it, tabs to it or types a digit.
 * The Zoom dependency property is the one bindable value. Its change callback copies Zoom into
 * _zoomValue and raises PropertyChanged for ZoomPercent and ZoomSlider, so bindings on those
 * derived CLR properties refresh. Typed text, slider moves, arrow keys, the mouse wheel and the
 * +/- commands all write back through the Zoom setter. The +/- commands snap to the next or
 * previous entry of a sorted copy of ZoomItems, or to a multiple of ZoomStep when that copy is
 * empty. The element focused before editing is remembered, so that Enter, Escape or a button click
 * can hand focus back.
 */
using QuareFen.Wpf.Converters;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Globalization;
using System.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MiraLor.Utils;

namespace MiraLor
{
	/// <summary>
	/// Interaction logic for ZoomSlideAndEditControl.xaml
	/// </summary>
	public partial class ZoomSlideAndEditControl : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Binds two-way by default, so a bound source receives changes made inside the control.
		/// Clamping to ZoomMin/ZoomMax happens only in the CLR setter below; bindings and direct
		/// SetValue calls bypass it, and the 0.0 default is not clamped either.
		/// </summary>
		public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(ZoomSlideAndEditControl),
				new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ZoomPropertyChanged));

		public static readonly DependencyProperty ZoomMinProperty = DependencyProperty.Register("ZoomMin", typeof(double), typeof(ZoomSlideAndEditControl),
				new FrameworkPropertyMetadata(0.4, FrameworkPropertyMetadataOptions.None, ZoomMinPropertyChanged));

		public static readonly DependencyProperty ZoomMaxProperty = DependencyProperty.Register("ZoomMax", typeof(double), typeof(ZoomSlideAndEditControl),
				new FrameworkPropertyMetadata(8.0, FrameworkPropertyMetadataOptions.None, ZoomMaxPropertyChanged));

		/// <summary>
		/// The constructor replaces this default with the instance's own _zoomItemsList.
		/// </summary>
		public static readonly DependencyProperty ZoomItemsProperty = DependencyProperty.Register("ZoomItems", typeof(System.Collections.IEnumerable), typeof(ZoomSlideAndEditControl),
			   new PropertyMetadata(new BindingList<double>(), ZoomItemsPropertyChanged));

		/// <summary>
		/// The default style is read from EldaNix.Current.Resources once, when the static field
		/// initializes. A ResourceDictionary lookup of a missing key yields null, which leaves the
		/// buttons unstyled.
		/// </summary>
		public static readonly DependencyProperty ButtonStyleProperty = DependencyProperty.Register("ButtonStyle", typeof(Style), typeof(ZoomSlideAndEditControl),
		   new PropertyMetadata(EldaNix.Current.Resources["StatusLineImageButtonBlackStyle"]));


		/// <summary>
		/// These strings are passed to OnPropertyChanged and must match the CLR property names
		/// exactly, or bindings on ZoomPercent, ZoomSlider and ShowPopup will not refresh.
		/// </summary>
		public static readonly string ZoomPercentProperty = "ZoomPercent";
		public static readonly string ZoomSliderProperty = "ZoomSlider";
		public static readonly string PercentConverterKey = "PercentConverter";
		public static readonly string ShowPopupProperty = "ShowPopup";
		private double _minSlidePos;
		private ZoomPercentageConverter converter;
		IInputElement _oldFocus;
		bool _showPopup;

		double _maxSlidePos = 200;
		/// <summary>
		/// Mirrors Zoom. ZoomPercent and ZoomSlider read it, and Escape or a failed parse writes it
		/// back into Zoom.
		/// </summary>
		double _zoomValue = 1.0;
		/// <summary>
		/// Cached copies of ZoomMin and ZoomMax, kept in sync by their change callbacks and fed to
		/// the slider position converter.
		/// </summary>
		double _zoomMin = 0.4;
		double _zoomMax = 8.0;
		double _zoomStep = 0.1;
		BindingList<double> _zoomItemsList = new BindingList<double>();


		public ZoomSlideAndEditControl()
		{
			InitializeComponent();

			// Because the new value is the internal list itself, the change callback clears that
			// list before iterating it. The control therefore starts with no zoom items until a
			// caller assigns ZoomItems.
			ZoomItems = _zoomItemsList;

			// Stays null if the resource is missing or has another type; SetZoomPercent then
			// ignores Enter and Tab commits.
			converter = Resources[PercentConverterKey] as ZoomPercentageConverter;
		}

		#region Properties with notify
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Public Properties
		/// <summary>
		/// Zoom that corresponds to 100% zoom factor;
		/// </summary>
		[DescriptionAttribute("Zoom")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public double Zoom
		{
			get { return (double)GetValue(ZoomProperty); }
			set
			{
				// Clamps to the allowed range: with ZoomMax 8.0, setting 9.0 stores 8.0.
				if (value > ZoomMax)
				{
					SetValue(ZoomProperty, ZoomMax);
					return;
				}
				if (value < ZoomMin)
				{
					SetValue(ZoomProperty, ZoomMin);
					return;
				}
				SetValue(ZoomProperty, value);
			}
		}

		[DescriptionAttribute("List of doubles to use for zoom steps by + and - buttons. Value of 1.0 means 100% zoom factor")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public System.Collections.IEnumerable ZoomItems
		{
			get { return (System.Collections.IEnumerable)GetValue(ZoomItemsProperty); }
			set { SetValue(ZoomItemsProperty, value); }
		}

		[Browsable(false)]
		public BindingList<double> ZoomItemsList
		{
			get { return _zoomItemsList; }
			set { _zoomItemsList = value; }
		}
		/// <summary>
		/// Zoom value that corresponds to Slider position.     
		/// </summary>
		[Browsable(false)]
		public double ZoomSlider
		{
			get
			{
				// The slider position is derived from _zoomValue, converted between SlideMin and
				// SlideMax using the cached zoom bounds.
				return SlidePosFromZoom(_zoomValue);
			}
			set
			{
				// The slider position is converted back to a zoom rounded to 3 decimals. Assigning
				// Zoom then clamps it and triggers the Zoom callback, which re-syncs _zoomValue
				// and notifies.
				_zoomValue = ZoomFromSlidePos(value);
				Zoom = _zoomValue;
			}
		}

		public double ZoomPercent
		{
			get
			{
				// The percentage shown is rounded to a whole number: a _zoomValue of 1.234 reads
				// as 123.
				return Math.Round(_zoomValue * 100);
			}
			set
			{
				// A typed 250 becomes 2.5. Reading Zoom back picks up the clamped value, so 900
				// becomes 9.0 and then 8.0. Both notifications are raised by hand because, when
				// the clamped value equals the current Zoom, the Zoom callback does not run and
				// the text box would keep showing 900.
				_zoomValue = value / 100;
				Zoom = _zoomValue;
				_zoomValue = Zoom;
				OnPropertyChanged(ZoomPercentProperty);
				OnPropertyChanged(ZoomSliderProperty);
			}
		}
		/// <summary>
		/// Minimum value of zoom allowed. For example - if value is 0.4 then Zoom factor min is 40%
		/// </summary>
		[DescriptionAttribute("Zoom min allowed value. Default is 0.4")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public double ZoomMin
		{
			get { return (double)GetValue(ZoomMinProperty); }
			set { SetValue(ZoomMinProperty, value); }
		}

		/// <summary>
		/// Maximum value of zoom allowed. For example - if value is 8.0 then Zoom factor max is 800%
		/// </summary>
		[DescriptionAttribute("Zoom max allowed value. Default is 0.4")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public double ZoomMax
		{
			get { return (double)GetValue(ZoomMaxProperty); }
			set { SetValue(ZoomMaxProperty, value); }
		}

		/// <summary>
		/// Zoom step used for zoom in and zoom out by buttons
		/// </summary>
		[DescriptionAttribute("Zoom max allowed value. Default is 0.4")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public double ZoomStep
		{
			// A plain field, not a dependency property, so it cannot be bound. Arrow keys,
			// PageUp/PageDown, the wheel and the +/- fallback stepping all use it.
			get { return _zoomStep; }
			set { _zoomStep = value; }
		}

		[Browsable(false)]
		public ICommand ZoomInCommand
		{
			// A new DelegateCommand is created on every read; its argument is ignored.
			get { return new DelegateCommand(arg => ClickZoomIn()); }
		}

		[Browsable(false)]
		public ICommand ZoomOutCommand
		{
			get { return new DelegateCommand(arg => ClickZoomOut()); }
		}

		[Browsable(false)]
		public ICommand ZoomPopupCommand
		{
			get { return new DelegateCommand(arg => DisplayPopup(true)); }
		}

		[Browsable(false)]
		public bool ShowPopup
		{
			get { return _showPopup; }
			set
			{
				_showPopup = value;
				OnPropertyChanged(ShowPopupProperty);
			}
		}
		/// <summary>
		/// Start of Slider
		/// </summary>
		[Browsable(false)]
		public double SlideMin
		{
			get { return _minSlidePos; }
			set { _minSlidePos = value; }
		}
		/// <summary>
		/// End of Slider
		/// </summary>
		[Browsable(false)]
		public double SlideMax
		{
			get { return _maxSlidePos; }
			set { _maxSlidePos = value; }
		}
		[Browsable(false)]
		public double SlideStep
		{
			get { return 10; }
		}

		public Style ButtonStyle
		{
			get { return (Style)GetValue(ButtonStyleProperty); }
			set { SetValue(ButtonStyleProperty, value); }
		}
		#endregion

		#region Events

		#region Properties - Notify
		protected void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
		#endregion

		private static void ZoomPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue != e.OldValue)
			{
				ZoomSlideAndEditControl sl = d as ZoomSlideAndEditControl;
				if (sl != null)
				{
					// Re-syncs the mirror field so ZoomPercent, ZoomSlider and the +/- step logic
					// see the new value.
					sl._zoomValue = sl.Zoom;
					sl.OnPropertyChanged(ZoomPercentProperty);
					sl.OnPropertyChanged(ZoomSliderProperty);
				}
			}
		}
		private static void ZoomMinPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue != e.OldValue)
			{
				ZoomSlideAndEditControl sl = d as ZoomSlideAndEditControl;
				if (sl != null)
				{
					sl._zoomMin = sl.ZoomMin;
				}
			}
		}
		private static void ZoomMaxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue != e.OldValue)
			{
				ZoomSlideAndEditControl sl = d as ZoomSlideAndEditControl;
				if (sl != null)
				{
					sl._zoomMax = sl.ZoomMax;
				}
			}
		}

		private static void ZoomItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ZoomSlideAndEditControl sl = d as ZoomSlideAndEditControl;
			if (sl != null)
			{
				// A non-null collection is copied, sorted, into _zoomItemsList. Null installs an
				// empty list, so the +/- commands fall back to ZoomStep stepping.
				if (e.NewValue != null)
				{
					sl.CopyToZoomItemsList(sl.ZoomItems);
					sl.OnPropertyChanged(ZoomSliderProperty);
				}
				else
				{
					sl.ZoomItemsList = new BindingList<double>();
				}


			}
		}

		#region Event handlers
		/// <summary>
		/// On Got focus select all text
		/// </summary>
		private void ZoomTextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			xZoomTextBox.SelectAll();
		}
		/// <summary>
		/// Process keys that change Zoom
		/// </summary>
		private void ZoomTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Arrow keys move Zoom by one ZoomStep and PageUp/PageDown by five. With ZoomStep 0.1
			// and Zoom 1.0, PageUp gives 1.5. The early return skips the key filter below.
			if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.PageUp || e.Key == Key.PageDown)
			{
				switch (e.Key)
				{
					case Key.Up:
						Zoom += ZoomStep;
						e.Handled = true;
						break;
					case Key.Down:
						Zoom -= ZoomStep;
						e.Handled = true;
						break;
					case Key.PageUp:
						Zoom += 5 * ZoomStep;
						e.Handled = true;
						break;
					case Key.PageDown:
						Zoom -= 5 * ZoomStep;
						e.Handled = true;
						break;
				}
				return;
			}
			else if (e.Key == Key.Enter)
			{
				// Enter commits the typed percentage before focus leaves the text box.
				SetZoomPercent();

				TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Right);
				SetExitFocus(tRequest);
				e.Handled = true;
			}
			else if (e.Key == Key.Tab)
			{
				SetZoomPercent();

				// Shift+Tab moves focus left; any other Tab, including one with other modifiers,
				// moves it right.
				TraversalRequest tRequest = e.KeyboardDevice.Modifiers == ModifierKeys.Shift ? new TraversalRequest(FocusNavigationDirection.Left) : new TraversalRequest(FocusNavigationDirection.Right);

				SetExitFocus(tRequest);
				e.Handled = true;
			}


			if (e.Key == Key.Escape)
			{
				// Zoom is re-set from _zoomValue, which still holds the last committed zoom. The
				// notifications make the text box re-read ZoomPercent, which discards the typed
				// text.
				Zoom = _zoomValue;

				OnPropertyChanged(ZoomPercentProperty);
				OnPropertyChanged(ZoomSliderProperty);
				RestoreFocus();
				
			}
			else if (!IsAllowedKey(e))
			{
				// Swallows keys outside the allowed set, so they never reach the text box.
				e.Handled = true;
			}
		}

		private void SetExitFocus(TraversalRequest direction)
		{
			// Inside a FileMenuControl, focus moves on to the neighbouring element in the
			// requested direction. Elsewhere, focus returns to the element that had it before
			// editing began.
			if (this.FindParent<FileMenuControl>() != null)
			{
				(Keyboard.FocusedElement as UIElement)?.MoveFocus(direction);
			}
			else
			{
				RestoreFocus();
			}
		}

		private void SetZoomPercent()
		{
			if (converter != null)
			{
				try
				{
					// If ConvertBack throws, or returns null or a non-double so that the cast
					// throws, the catch restores the previous zoom and refreshes the displayed
					// text.
					object result = converter.ConvertBack(xZoomTextBox.Text, typeof(double), null, CultureInfo.InvariantCulture);
					ZoomPercent = (double)result;
				}
				catch (Exception)
				{
					Zoom = _zoomValue;
					OnPropertyChanged(ZoomPercentProperty);
					OnPropertyChanged(ZoomSliderProperty);
				}
			}
		}


		private bool IsAllowedKey(KeyEventArgs e)
		{
			// In the Key enum, the values up to D9 include control keys such as Back, Delete,
			// arrows, Home and End, plus the digits D0–D9. Space is excluded and numpad digits are
			// added, so letters, punctuation and the decimal separator are rejected.
			return ((e.Key <= Key.D9 && e.Key != Key.Space) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9));
		}

		private void ShowEdit(bool show)
		{
			if (show)
			{
				// Swapping is done only once per edit session. Selecting all lets the first
				// keystroke replace the displayed value.
				if (xZoomTextBox.Visibility != Visibility.Visible)
				{
					xZoomTextLabel.Visibility = Visibility.Hidden;
					xZoomTextBox.Visibility = Visibility.Visible;

					Keyboard.Focus(xZoomTextBox);
					xZoomTextBox.SelectAll();
				}
			}
			else
			{
				xZoomTextLabel.Visibility = Visibility.Visible;
				xZoomTextBox.Visibility = Visibility.Hidden;
			}
		}

		private void RestoreFocus()
		{
			// Ends an edit session: closes the popup, gives focus back to the remembered element
			// or else to the window, and swaps the label back in. _oldFocus is cleared so the next
			// session captures a fresh element.
			DisplayPopup(false);
			bool focusRestored = false;
			if (_oldFocus != null)
			{
				focusRestored = _oldFocus.Focus();
				_oldFocus = null;
			}

			Window win = Window.GetWindow(this);
			if (win != null && !focusRestored)
			{
				win.Focus();
				Keyboard.Focus(win);
			}

			ShowEdit(false);
		}
		/// <summary>
		/// On mouse up display the text box - and eventually popup
		/// On keyboard the LostFocus/GotFocus handlers will execute
		/// </summary>
		private void ZoomTextBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			ShowEdit(true);
			DisplayPopup(true);
		}

		/// <summary>
		/// Keep track of old focus.
		/// Later if not refocused back to same element you may use it..
		/// </summary>
		private void ZoomTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Only the first outside element is captured. Focus arriving from the control itself
			// is ignored, and later focus hops while _oldFocus is set do not overwrite it.
			if (_oldFocus == null && e.OldFocus != this)
			{
				_oldFocus = e.OldFocus;
			}
		}

		private bool IsPopupParent(FrameworkElement element)
		{
			// Walks the logical Parent chain looking for the Slider named "xSlider". Moving focus
			// into the popup slider therefore does not close the popup.
			if (element == null)
			{
				return false;
			}

			Slider slider = element as Slider;
			if (slider != null && slider.Name == "xSlider")
			{
				return true;
			}

			return IsPopupParent(element.Parent as FrameworkElement);
		}

		private void ZoomTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (!IsPopupParent(e.NewFocus as FrameworkElement))
			{
				DisplayPopup(false);
				_oldFocus = null;
			}
		}

		/// <summary>
		/// Process mouse wheel up and down
		/// </summary>
		private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Only the wheel direction counts: a delta of 240 or of 120 both change Zoom by
			// exactly one ZoomStep.
			Zoom += Math.Sign(e.Delta) * ZoomStep;
		}
		private double GetNextZoomStepValue(double currValue)
		{
			double retValue = ZoomStep;

			// With items {0.5, 1, 2} and the value 1.0, the first larger item is 2, so the step is
			// 1.0. If no item is larger, the step stays ZoomStep.
			if (ZoomItemsList != null && ZoomItemsList.Count > 0)
			{
				foreach (double item in _zoomItemsList)
				{
					if (currValue < item)
					{
						retValue = item - currValue;
						break;
					}
				}
			}
			else
			{
				double nextZoom = Math.Round((Zoom + ZoomStep), 4);
				if (ZoomStep != 0)
				{
					// Snaps to the next multiple of ZoomStep. With Zoom 1.03 and step 0.1,
					// nextZoom is 1.13; 11.3 floors to 11, giving 1.1 − 1.03 = 0.07. Rounding
					// before Floor keeps float noise such as 10.99999 from dropping a whole step.
					retValue = Math.Floor(Math.Round((nextZoom / ZoomStep), 4)) * ZoomStep - Zoom;
				}


			}
			// A step too small to notice, such as zero when the value already sits on a multiple,
			// is replaced with a full ZoomStep.
			if (retValue < 0.001)
			{
				retValue = ZoomStep;
			}

			return Math.Round(retValue, 3);
		}

		private double GetPrevZoomStepValue(double currValue)
		{
			double retValue = ZoomStep;

			if (ZoomItemsList != null && ZoomItemsList.Count > 0)
			{
				// Scans from the largest item down: with items {0.5, 1, 2} and the value 1.5, the
				// step is 0.5, landing on 1.
				for (int index = _zoomItemsList.Count - 1; index >= 0; index--)
				{
					if (currValue > _zoomItemsList[index])
					{
						retValue = currValue - _zoomItemsList[index];
						break;
					}
				}
			}
			else
			{
				double previousZoom = Math.Round((Zoom - ZoomStep), 4);
				if (previousZoom < 0)
				{
					previousZoom = 0;
				}
				if (ZoomStep != 0)
				{
					// With Zoom 1.03 and step 0.1, previousZoom is 0.93; 9.3 ceils to 10, giving
					// 1.03 − 1.0 = 0.03. Clamping previousZoom at 0 keeps the target from going
					// negative.
					retValue = Zoom - Math.Ceiling(Math.Round((previousZoom / ZoomStep), 4)) * ZoomStep;
				}
			}

			if (retValue < 0.001)
			{
				retValue = ZoomStep;
			}

			return Math.Round(retValue, 3);
		}

		/// <summary>
		/// On click zoom in button - [+] - zoom to next value defined
		/// </summary>
		private void ClickZoomIn()
		{
			double step = ZoomStep;

			step = GetNextZoomStepValue(Zoom);

			// Landing on or beyond ZoomMax sets exactly ZoomMax. Rounding to 4 decimals strips
			// float residue from the addition.
			if (Zoom + step < ZoomMax)
			{
				Zoom = Math.Round(Zoom + step, 4);
			}
			else
			{
				Zoom = ZoomMax;
			}
			// A button click also ends any open edit session.
			RestoreFocus();
		}
		/// <summary>
		/// On click zoom out button - [-] - zoom to previous value in list
		/// </summary>
		private void ClickZoomOut()
		{
			double step = ZoomStep;

			step = GetPrevZoomStepValue(Zoom);
			if (Zoom - step > ZoomMin)
			{
				Zoom = Math.Round(Zoom - step, 4);
			}
			else
			{
				Zoom = ZoomMin;
			}
			RestoreFocus();
		}

		private double ZoomFromSlidePos(double slidePos)
		{
			// A converter is built on every call from the current slide range and the cached zoom
			// bounds, so changes to any of them take effect immediately.
			var converter = new ZoomToSlidePositionConverter() { SlideMin = SlideMin, SlideMax = SlideMax, ZoomMin = _zoomMin, ZoomMax = _zoomMax };
			return Math.Round((double)converter.ConvertBack(slidePos, typeof(double), null, CultureInfo.InvariantCulture), 3);
		}

		private double SlidePosFromZoom(double zoomPos)
		{
			var converter = new ZoomToSlidePositionConverter() { SlideMin = SlideMin, SlideMax = SlideMax, ZoomMin = _zoomMin, ZoomMax = _zoomMax };
			return (double)converter.Convert(zoomPos, typeof(double), null, CultureInfo.InvariantCulture);
		}

		private CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize, Point offset)
		{
			// The popup's top-left is offset upward by its own height, so it sits directly above
			// the text box; the vertical primary axis is the one WPF flips along when the popup
			// does not fit.
			CustomPopupPlacement placement1 =
						   new CustomPopupPlacement(new Point(0, -popupSize.Height),
																  PopupPrimaryAxis.Vertical);
			return new CustomPopupPlacement[] { placement1 };
		}

		private void DisplayPopup(bool show)
		{
			if (!show)
			{
				if (xPopupSlider != null)
				{
					xPopupSlider.IsOpen = false;
				}
				return;
			}
			// An already-open popup is left untouched. The popup content is given the control's
			// DataContext before opening.
			if (xPopupSlider != null && !xPopupSlider.IsOpen)
			{
				xPopupSlider.PlacementTarget = xZoomTextBox;
				xPopupSlider.DataContext = DataContext;
				xPopupSlider.Placement = PlacementMode.Custom;
				xPopupSlider.CustomPopupPlacementCallback = PlacePopup;
				xPopupSlider.IsOpen = true;
				xPopupSlider.Closed += Pop_Closed;
			}
		}

		private void Pop_Closed(object sender, EventArgs e)
		{
			// Closing the popup by any route also drops back to the read-only label.
			ShowEdit(false);
			ShowPopup = false;
		}

		/// <summary>
		/// Convert object to double
		/// </summary>
		/// <param name="val">object to be converted</param>
		/// <returns>Double or NULL if failed</returns>
		private double? GetDoubleValue(object val)
		{
			// Accepts ints, doubles and strings that double.TryParse reads in the current culture;
			// anything else yields null.
			double? Retval = null;
			if (val is int)
			{
				Retval = (int)val;
			}
			if (val is double)
			{
				Retval = (double)val;
			}
			if (val is string)
			{
				double tempVal = 0;
				if (double.TryParse((string)val, out tempVal))
				{
					Retval = tempVal;
				}
			}
			return Retval;
		}

		/// <summary>
		/// Copy all ZoomItems to the local list
		/// Local list is used by zoom + - buttons - to keep track of index
		/// </summary>
		/// <param name="coll">ZoomItems</param>
		private void CopyToZoomItemsList(System.Collections.IEnumerable coll)
		{
			// Copying stops at the first unconvertible item but keeps the items before it, so {2,
			// "0.5", true, 1} keeps 2 and 0.5. The result is then sorted ascending into a new
			// list, which the next/previous step searches rely on.
			_zoomItemsList.Clear();
			foreach (object val in coll)
			{
				double? dVal = GetDoubleValue(val);
				if (dVal == null)
				{
					break;
				}
				_zoomItemsList.Add((double)dVal);
			}


			_zoomItemsList = new BindingList<double>(_zoomItemsList.OrderBy(d => d).ToList());

		}

		/// <summary>
		/// Implement Enter for zoom slide - typing will be transfered to zoom percent TextBox
		/// - hence with out loosing first character typed.
		/// </summary>
		private void StackPanel_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				// Escape pressed anywhere in the panel cancels the edit the same way as in the
				// text box.
				Zoom = _zoomValue;

				OnPropertyChanged(ZoomPercentProperty);
				OnPropertyChanged(ZoomSliderProperty);
				RestoreFocus();
			}


		}

		private void StackPanel_TextInput(object sender, TextCompositionEventArgs e)
		{
			// A single digit typed while the panel has focus opens the editor with that digit as
			// its text and the caret after it, so the keystroke is not lost.
			if (e.Text.Length == 1 && char.IsDigit(e.Text[0]))
			{
				ShowEdit(true);

				Keyboard.Focus(xZoomTextBox);
				xZoomTextBox.Text = e.Text;
				xZoomTextBox.Select(xZoomTextBox.Text.Length, 0);
			}
		}

		private void XSlider_PreviewTouchDown(object sender, TouchEventArgs e)
		{
			// Marking touch-down handled in the preview phase stops the slider's ordinary handlers
			// for that event from running.
			e.Handled = true;
		}

		private void XZoomTextLabel_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Keyboard focus reaching the label, for example by Tab, enters edit mode and opens
			// the popup, just as a mouse click does.
			ShowEdit(true);
			DisplayPopup(true);
		}
		#endregion

		#endregion


	}
}

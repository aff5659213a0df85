/*
 * Shows a drop-down button anchored to a table's total-row cell that lets the user pick that
 * cell's total function. The constructor reads the cell's current function through ChangeCell and
 * fixes the option list. Clicking the button, or DoOpen, lazily builds a popup ListBox, preselects
 * the current function and opens it. Choosing with the mouse, Return or Tab sends the function
 * number to ExcelLib and raises a selection-changed event. Escape, losing focus, a size change or
 * the anchor leaving its parent closes it. Theme changes are observed only while the control is
 * loaded.
 */
using ExcelLibInterop;
using QuareFen;
using QuareFen.Wpf.Controls;
using OfficeSuite.Localization.Resources;
using Spreadsheet;
using Spreadsheet.EventSources;
using Spreadsheet.Views;
using Point = System.Windows.Point;
using Border = System.Windows.Controls.Border;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Spreadsheet.Controls
{
	public partial class TableTotalList : GridControl, INotifyPropertyChanged
	{
		private TotalsListItem _selValue;

		private List<TotalsListItem> _items;

		private Popup _listPopup;

		private ListBox _totalsList;

		public event PropertyChangedEventHandler PropertyChanged;

		public System.Windows.Media.Imaging.BitmapSource FilterArrowImage
		{
			get
			{
				System.Windows.Media.Imaging.BitmapSource filterArrowImage = SheetsResources.FilterArrowImage;
				return filterArrowImage;
			}
		}

		internal TableTotalList(ExcelRange range, AnchorSide side, Point nonScaledOffset)
			: base(range, side, nonScaledOffset)
		{
			InitializeComponent();
			ChangeCell(range);
			// Each item pairs a localized name with the number passed to
			// ExcelLib.ChangeTableTotalFunc and matched against _cellFunc.
			_items = new List<TotalsListItem>
			{
				new TotalsListItem(OfficeStrings.tableTotalTypeNone, 0),
				new TotalsListItem(OfficeStrings.tableTotalTypeAverage, 101),
				new TotalsListItem(OfficeStrings.tableTotalTypeCount, 103),
				new TotalsListItem(OfficeStrings.tableTotalTypeCountNumbers, 102),
				new TotalsListItem(OfficeStrings.tableTotalTypeMax, 104),
				new TotalsListItem(OfficeStrings.tableTotalTypeMin, 105),
				new TotalsListItem(OfficeStrings.tableTotalTypeSum, 109),
				new TotalsListItem(OfficeStrings.tableTotalTypeStdDev, 107),
				new TotalsListItem(OfficeStrings.tableTotalTypeVar, 110)
			};
			// The size from InitializeComponent is kept as the upper bound that
			// DoSetCalculatedSize clamps to.
			base.NonScaledSize = new Size(base.Width, base.Height);
			base.IsZoomAware = true;
			// ThemeChanged is a static event, so subscribing on Loaded and unsubscribing on
			// Unloaded stops a removed control from receiving theme updates.
			base.Loaded += TableTotalList_Loaded;
			base.Unloaded += TableTotalList_Unloaded;
		}

		private void TableTotalList_Unloaded(object sender, EventArgs e)
		{
			GlobalControlEvents.ThemeChanged -= GlobalControlEvents_ThemeChanged;
		}

		private void TableTotalList_Loaded(object sender, EventArgs e)
		{
			GlobalControlEvents.ThemeChanged += GlobalControlEvents_ThemeChanged;
		}

		private void GlobalControlEvents_ThemeChanged(object sender, EventArgs e)
		{
			// Runs at ApplicationIdle, so the arrow image is rebound only after queued
			// higher-priority dispatcher work has run.
			Action task = delegate
			{
				RaisePropertyChanged("FilterArrowImage");
			};
			System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, task);
		}

		/// <summary>
		/// Starts at -1, which matches no item, so nothing is preselected until ChangeCell reads
		/// the real value.
		/// </summary>
		private int _cellFunc = -1;

		internal void ChangeCell(ExcelRange range)
		{
			base.Range = range;
			_cellFunc = ExcelLib.GetActiveCellTableTotalFunc();
			// Unchecking the button lets the next click open the list fresh for the new cell.
			drop_down.IsChecked = false;
		}

		protected override Point AdjustAnchorPoint(Point point)
		{
			Point adjustAnchorPoint = base.AdjustAnchorPoint(point);
			// A negative coordinate means the cell has scrolled out of view, so the list is hidden
			// instead of being repositioned.
			if (adjustAnchorPoint.X < 0.0 || adjustAnchorPoint.Y < 0.0)
			{
				HideListBox();
				return adjustAnchorPoint;
			}
			FrameworkElement frameworkElement = base.Parent as FrameworkElement;
			if (frameworkElement != null && (frameworkElement.Width <= adjustAnchorPoint.X || frameworkElement.Height <= adjustAnchorPoint.Y))
			{
				HideListBox();
				return adjustAnchorPoint;
			}
			PositionDropDown();
			return adjustAnchorPoint;
		}

		private void ListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ApplySelection();
		}

		private void HideListBox()
		{
			if (_listPopup != null)
			{
				_listPopup.IsOpen = false;
			}
			drop_down.IsChecked = false;
		}

		private void CancelSelection()
		{
			_selValue = null;
			HideListBox();
		}

		private void ApplySelection()
		{
			// If nothing is selected the popup stays open and no function is applied.
			_selValue = _totalsList.SelectedItem as TotalsListItem;
			if (_selValue != null)
			{
				ExcelLib.ChangeTableTotalFunc(_selValue.FuncNum);
				GlobalControlEvents.OnSelectionDidChanged(this, new Spreadsheet.EventSources.SelectionChangedEventArgs(true, true));
				HideListBox();
				// Focus goes back to the main window so keyboard input returns to the sheet.
				Keyboard.Focus(System.Windows.Application.Current.MainWindow);
			}
		}

		private void TotalsList_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Tab)
			{
				ApplySelection();
			}
			if (e.Key == Key.Escape)
			{
				CancelSelection();
			}
		}

		private void PositionDropDown()
		{
			if (_listPopup != null && _totalsList != null)
			{
				Rect rect = Range.ToScreenRect();
				// Example: a cell 80 wide, a control 16 wide and a left margin of 2 give a
				// MinWidth of 98 and a HorizontalOffset of -82, so the list's right edge lines up
				// with the control's right edge.
				_totalsList.MinWidth = (double)rect.Width + base.ActualWidth + base.Margin.Left;
				_listPopup.VerticalOffset = base.ActualHeight;
				_listPopup.HorizontalOffset = 0.0 - _totalsList.MinWidth + base.ActualWidth;
				double horizontalOffset = _listPopup.HorizontalOffset;
				// A dependency property set to an unchanged value raises no change, so nudging the
				// offset and restoring it makes the popup recompute its placement.
				_listPopup.HorizontalOffset += 1.0;
				_listPopup.HorizontalOffset = horizontalOffset;
			}
		}

		public Rect ContentRect
		{
			get
			{
				return new Rect(0.0, 0.0, base.Width, base.Height);
			}
		}

		private void DropDown_Click(object sender, RoutedEventArgs e)
		{
			// The popup and list are built once and reused; later clicks only refresh brushes, the
			// selection and IsOpen.
			if (_listPopup == null || _totalsList == null)
			{
				_listPopup = new Popup();
				_listPopup.SetValue(FocusManager.IsFocusScopeProperty, true);
				ListBox listBox = (_totalsList = new ListBox());
				listBox.MaxHeight = 208.0;
				listBox.DataContext = base.DataContext;
				_totalsList.Style = System.Windows.Application.Current.Resources["MainListBoxStyle"] as Style;
				_totalsList.KeyUp += TotalsList_KeyUp;
				_totalsList.LostKeyboardFocus += TotalsList_LostKeyboardFocus;
				_totalsList.MouseLeftButtonUp += ListBox_MouseLeftButtonUp;
				_totalsList.ItemsSource = _items;
				_totalsList.DisplayMemberPath = "DisplayName";
				_totalsList.MinHeight = 20.0;
				_listPopup.Child = new Border
				{
					BorderThickness = new Thickness(1.0),
					Child = _totalsList
				};
				_listPopup.PlacementTarget = drop_down;
				_listPopup.Placement = PlacementMode.Bottom;
				PositionDropDown();
			}
			// Brushes are read on every click, so the list follows the current theme.
			_totalsList.Background = System.Windows.Application.Current.Resources["InputControlBackgroundBrush"] as System.Windows.Media.SolidColorBrush;
			(_listPopup.Child as Border).BorderBrush = System.Windows.Application.Current.Resources["DefaultBorderBrush"] as System.Windows.Media.SolidColorBrush;
			if (drop_down.IsChecked == true)
			{
				// Find returns null when _cellFunc matches no item, which clears the selection.
				_totalsList.SelectedItem = _items.Find((TotalsListItem item) => item.FuncNum == _cellFunc);
			}
			_listPopup.IsOpen = drop_down.IsChecked == true;
			Keyboard.Focus(_totalsList);
			if (_totalsList.SelectedIndex >= 0 && _totalsList.ItemContainerGenerator.ContainerFromIndex(_totalsList.SelectedIndex) is ListBoxItem listBoxItem)
			{
				listBoxItem.Focus();
			}
		}

		private void TotalsList_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Focus moving between items inside the popup keeps it open; only focus leaving the
			// popup closes it.
			if (!_listPopup.IsKeyboardFocusWithin)
			{
				HideListBox();
			}
		}

		protected override void DoOpen()
		{
			// Toggles the button and then runs the click handler, which reads only IsChecked and
			// not its arguments.
			drop_down.IsChecked = !drop_down.IsChecked;
			DropDown_Click(null, null);
		}

		protected override void DoSetCalculatedSize(ref int width, ref int height)
		{
			width = Math.Min(width, (int)base.NonScaledSize.Width);
			height = Math.Min(height, (int)base.NonScaledSize.Height);
			// Any size change closes the list, because its width and offsets were computed for the
			// old size.
			if (width != base.Width || base.Height != height)
			{
				HideListBox();
				base.Width = width;
				base.Height = height;
			}
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}

/*
 * Draws drag feedback for a selection. The control sizes and places itself on a Canvas from the
 * Selection rectangle, shows one of three template parts according to DraggingType, and shows
 * ToolTipText in a tooltip near the mouse. Each property-changed callback passes the change on to
 * an instance method. ChangeDraggingTypeTo does nothing until OnApplyTemplate has fetched the
 * parts, so OnApplyTemplate reapplies the current type. The tooltip is created with the control
 * but gets its Label content only in OnApplyTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using QuareFen.Wpf.Display;
using OfficeSuite.Framework.Wpf;
using WpfPoint = System.Windows.Point;

namespace Spreadsheet.Controls
{
	internal class DraggingBorderControl : Control
	{
		private ToolTip _toolTip = new ToolTip();
		private Grid? _vertical;
		private Grid? _horizontal;
		private Border? _range;
		/// <summary>
		/// Guards ChangeDraggingTypeTo until the part fields are set.
		/// </summary>
		private bool _templateApplied;

		public override void OnApplyTemplate()
		{
			_vertical = GetTemplateChild("Vertical") as Grid;
			_horizontal = GetTemplateChild("Horizontal") as Grid;
			_range = GetTemplateChild("Range") as Border;
			_templateApplied = true;

			_toolTip.PlacementTarget = this;
			_toolTip.Placement = PlacementMode.Absolute;
			// Until this Label is set, the tooltip has no Label content, so SetToolTipText neither
			// shows nor opens it.
			Label label = new Label();
			label.Margin = new Thickness(8.0, 0, 8.0, 0);
			_toolTip.Content = label;
			ToolTip = _toolTip;
			// Applies a DraggingType that was set before the template existed.
			ChangeDraggingTypeTo(DraggingType);
		}

		/// <summary>
		/// The rectangle gives both the control's size and its Canvas.Left and Canvas.Top.
		/// </summary>
		public static readonly DependencyProperty SelectionProperty =
			DependencyProperty.Register("Selection", typeof(Rect), typeof(DraggingBorderControl),
			new FrameworkPropertyMetadata(new Rect(0, 0, 0, 0),
			FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange, OnSelectionPropertyChanged));

		public static readonly DependencyProperty DraggingTypeProperty =
			DependencyProperty.Register("DraggingType", typeof(DraggingType), typeof(DraggingBorderControl),
			new FrameworkPropertyMetadata(DraggingType.Range,
			FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange, OnDraggingTypePropertyChanged));

		public static readonly DependencyProperty ToolTipTextProperty =
			DependencyProperty.Register("ToolTipText", typeof(string), typeof(DraggingBorderControl),
			new FrameworkPropertyMetadata(string.Empty, OnToolTipTextPropertyChanged));

		public Rect Selection
		{
			get { return (Rect)GetValue(SelectionProperty); }
			set { SetValue(SelectionProperty, value); }
		}

		public string ToolTipText
		{
			get { return (string)GetValue(ToolTipTextProperty); }
			set { SetValue(ToolTipTextProperty, value); }
		}

		public DraggingType DraggingType
		{
			get { return (DraggingType)GetValue(DraggingTypeProperty); }
			set { SetValue(DraggingTypeProperty, value); }
		}

		private static void OnSelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DraggingBorderControl draggingBorderControl = d as DraggingBorderControl;
			Rect newValue = (Rect)e.NewValue;
			// Rect.Empty is skipped, leaving the previous size and position in place.
			if (newValue != Rect.Empty)
			{
				draggingBorderControl.Width = newValue.Width;
				draggingBorderControl.Height = newValue.Height;
				// These attached values place the control only when its parent is a Canvas.
				d.SetValue(Canvas.TopProperty, newValue.Top);
				d.SetValue(Canvas.LeftProperty, newValue.Left);
				// Keeps an open tooltip next to the mouse while the selection moves.
				draggingBorderControl.UpdateToolTipPosition();
			}
		}

		private static void OnToolTipTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DraggingBorderControl? draggingBorderControl = d as DraggingBorderControl;
			string newValue = (string)e.NewValue;
			draggingBorderControl.SetToolTipText(newValue);
		}

		private static void OnDraggingTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DraggingBorderControl draggingBorderControl = d as DraggingBorderControl;
			DraggingType newValue = (DraggingType)e.NewValue;
			draggingBorderControl.ChangeDraggingTypeTo(newValue);
		}

		private void UpdateToolTipPosition()
		{
			if (_toolTip.IsOpen)
			{
				WpfPoint mousePos = PointToScreen(Mouse.GetPosition(this));
				// PointToScreen returns device pixels, which are scaled to 96-DPI units; at 144
				// DPI, a mouse X of 300 becomes 200, and the tooltip sits 20 device pixels below
				// the cursor before scaling.
				_toolTip.HorizontalOffset = mousePos.X * 96 / DpiHelper.GetCurrentDPI();
				_toolTip.VerticalOffset = (mousePos.Y + 20) * 96 / DpiHelper.GetCurrentDPI();
			}
		}

		private void SetToolTipText(string newValue)
		{
			// A null or empty text closes the tooltip.
			if (string.IsNullOrEmpty(newValue))
				_toolTip.IsOpen = false;
			else
			{
				// True only after OnApplyTemplate has set the Label.
				if (_toolTip.Content is Label)
				{
					(_toolTip.Content as Label).Content = newValue;
					_toolTip.IsOpen = true;
					UpdateToolTipPosition();
				}
			}
		}

		private void ChangeDraggingTypeTo(DraggingType newValue)
		{
			if (!_templateApplied)
				return;

			// Range, Vertical and Horizontal each show only their own part, None hides all three,
			// and any other value leaves the parts unchanged.
			switch (newValue)
			{
				case DraggingType.Range:
					_range.Visibility = Visibility.Visible;
					_vertical.Visibility = Visibility.Collapsed;
					_horizontal.Visibility = Visibility.Collapsed;
					break;
				case DraggingType.Vertical:
					_range.Visibility = Visibility.Collapsed;
					_vertical.Visibility = Visibility.Visible;
					_horizontal.Visibility = Visibility.Collapsed;
					break;
				case DraggingType.Horizontal:
					_range.Visibility = Visibility.Collapsed;
					_vertical.Visibility = Visibility.Collapsed;
					_horizontal.Visibility = Visibility.Visible;
					break;
				case DraggingType.None:
					_range.Visibility = Visibility.Collapsed;
					_vertical.Visibility = Visibility.Collapsed;
					_horizontal.Visibility = Visibility.Collapsed;
					break;
				default:
					break;
			}

			// Repositions the tooltip if it is open.
			UpdateToolTipPosition();
		}
	}
}

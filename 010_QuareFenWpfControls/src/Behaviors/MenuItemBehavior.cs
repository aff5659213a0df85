/*
 * Attached properties for WPF menu items. Most only store a value for templates to read: a header
 * description, an icon column width, a sub-menu max height, a header border and corner radius, and
 * an icon template. DisableParentContextMenuClosing is the one with behavior. When it is true on a
 * MenuItem inside a Fluent DropDownButton, a mouse-up runs the item's command directly and then
 * closes the drop-down.
 */
using Fluent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MenuItem = System.Windows.Controls.MenuItem;

namespace QuareFen.Wpf.Controls.Behaviors
{
	public class MenuItemBehavior
	{
		public static readonly DependencyProperty HeaderDescriptionProperty =
			DependencyProperty.RegisterAttached(
				"HeaderDescription",
				typeof(string),
				typeof(MenuItemBehavior),
				new PropertyMetadata(string.Empty));

		public static string GetHeaderDescription(DependencyObject obj)
		{
			return (string)obj.GetValue(HeaderDescriptionProperty);
		}

		public static void SetHeaderDescription(DependencyObject obj, string value)
		{
			obj.SetValue(HeaderDescriptionProperty, value);
		}

		/// <summary>
		/// NaN is the unset default here and for SubMenuDropDownMaxHeight; nothing in this class
		/// replaces it.
		/// </summary>
		public static readonly DependencyProperty IconColumnWidthProperty =
			DependencyProperty.RegisterAttached(
				"IconColumnWidth",
				typeof(double),
				typeof(MenuItemBehavior),
				new PropertyMetadata(double.NaN));

		public static double GetIconColumnWidth(DependencyObject obj)
		{
			return (double)obj.GetValue(IconColumnWidthProperty);
		}

		public static void SetIconColumnWidth(DependencyObject obj, double value)
		{
			obj.SetValue(IconColumnWidthProperty, value);
		}

		public static readonly DependencyProperty DisableParentContextMenuClosingProperty =
			DependencyProperty.RegisterAttached(
				"DisableParentContextMenuClosing",
				typeof(bool),
				typeof(MenuItemBehavior),
				new PropertyMetadata(false, OnDisableParentContextMenuClosing));
		public static readonly DependencyProperty SubMenuDropDownMaxHeightProperty =
			DependencyProperty.RegisterAttached(
				"SubMenuDropDownMaxHeight",
				typeof(double),
				typeof(MenuItemBehavior),
				new PropertyMetadata(double.NaN));

		public static double GetSubMenuDropDownMaxHeight(DependencyObject obj)
		{
			return (double)obj.GetValue(SubMenuDropDownMaxHeightProperty);
		}

		public static void SetSubMenuDropDownMaxHeight(DependencyObject obj, double value)
		{
			obj.SetValue(SubMenuDropDownMaxHeightProperty, value);
		}

		/// <summary>
		/// Registered without metadata, so the default is a zero Thickness. HeaderCornerRadius
		/// likewise defaults to a zero radius, and IconTemplate to null.
		/// </summary>
		public static readonly DependencyProperty HeaderBorderThicknessProperty =
			DependencyProperty.RegisterAttached(
				"HeaderBorderThickness",
				typeof(Thickness),
				typeof(MenuItemBehavior));

		public static Thickness GetHeaderBorderThickness(DependencyObject obj)
		{
			return (Thickness)obj.GetValue(HeaderBorderThicknessProperty);
		}

		public static void SetHeaderBorderThickness(DependencyObject obj, Thickness value)
		{
			obj.SetValue(HeaderBorderThicknessProperty, value);
		}

		public static readonly DependencyProperty HeaderCornerRadiusProperty =
			DependencyProperty.RegisterAttached(
				"HeaderCornerRadius",
				typeof(CornerRadius),
				typeof(MenuItemBehavior));

		public static CornerRadius GetHeaderCornerRadius(DependencyObject obj)
		{
			return (CornerRadius)obj.GetValue(HeaderCornerRadiusProperty);
		}

		public static void SetHeaderCornerRadius(DependencyObject obj, CornerRadius value)
		{
			obj.SetValue(HeaderCornerRadiusProperty, value);
		}

		public static readonly DependencyProperty IconTemplateProperty =
			DependencyProperty.RegisterAttached(
				"IconTemplate",
				typeof(DataTemplate),
				typeof(MenuItemBehavior));

		public static DataTemplate GetIconTemplate(DependencyObject obj)
		{
			return (DataTemplate)obj.GetValue(IconTemplateProperty);
		}

		public static void SetIconTemplate(DependencyObject obj, DataTemplate value)
		{
			obj.SetValue(IconTemplateProperty, value);
		}

		public static bool GetDisableParentContextMenuClosing(DependencyObject obj)
		{
			return (bool)obj.GetValue(DisableParentContextMenuClosingProperty);
		}

		public static void SetDisableParentContextMenuClosing(DependencyObject obj, bool value)
		{
			obj.SetValue(DisableParentContextMenuClosingProperty, value);
		}
		/// <summary>
		/// Only WPF MenuItems get the handler. The callback runs only on real value changes, so
		/// setting true twice adds the handler once.
		/// </summary>
		private static void OnDisableParentContextMenuClosing(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			if (d is MenuItem menuItem && e.NewValue is bool newValue)
			{
				if (newValue)
				{
					menuItem.PreviewMouseUp += Item_PreviewMouseUp;
				}
				else
				{
					menuItem.PreviewMouseUp -= Item_PreviewMouseUp;
				}
			}
		}

		private static void Item_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			// Outside a DropDownButton the event is left unhandled, so the item's own click
			// runs its command.
			if (sender is MenuItem menuItem &&
				menuItem.FindParent<DropDownButton>() is { } button)
			{
				// Marking the event handled stops the item's own click, so the command runs here
				// instead, once, with the item's CommandParameter.
				e.Handled = true;
				menuItem.Command?.Execute(menuItem.CommandParameter);
				// Focus and closing are posted at Input priority so they run after the current
				// mouse event has finished rather than inside it; focus returns to the button
				// before its drop-down closes.
				Application.Current.Dispatcher.InvokeAsync(() =>
				{
					button.Focus();
					button.IsDropDownOpen = false;
				}, System.Windows.Threading.DispatcherPriority.Input);
			}
		}
	}
}

/*
 * Attached flag for ListBoxItems inside a Fluent DropDownButton: when it is true, releasing the
 * mouse over the item closes the nearest enclosing drop-down.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Behaviors
{
	public class ListBoxItemBehavior
	{
		public static readonly DependencyProperty DisableParentContextMenuClosingProperty =
			DependencyProperty.RegisterAttached(
				"DisableParentContextMenuClosing",
				typeof(bool),
				typeof(ListBoxItemBehavior),
				new PropertyMetadata(false, OnDisableParentContextMenuClosing));
		/// <summary>
		/// The callback fires only when the value actually changes, so setting true twice does not
		/// add the handler twice. Targets that are not a ListBoxItem are ignored.
		/// </summary>
		private static void OnDisableParentContextMenuClosing(DependencyObject d,
	DependencyPropertyChangedEventArgs e)
		{
			if (d is ListBoxItem menuItem && e.NewValue is bool newValue)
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

		/// <summary>
		/// The event is not marked handled, so the item's normal selection still happens. Without
		/// an enclosing DropDownButton nothing is done.
		/// </summary>
		private static void Item_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (sender is UIElement s && s.FindParent<Fluent.DropDownButton>() is Fluent.DropDownButton ddButton)
			{
				ddButton.IsDropDownOpen = false;
			}
		}

		public static bool GetDisableParentContextMenuClosing(DependencyObject obj)
		{
			return (bool)obj.GetValue(DisableParentContextMenuClosingProperty);
		}

		public static void SetDisableParentContextMenuClosing(DependencyObject obj, bool value)
		{
			obj.SetValue(DisableParentContextMenuClosingProperty, value);
		}
	}
}

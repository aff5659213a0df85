/*
 * Holds one attached flag, false by default and with no change callback; its accessors accept only
 * an ItemsControl.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls.Behaviors
{
	public class ItemsControlDisplayTooltipBehavior
	{
		public static readonly DependencyProperty HasToolTipProperty =
			DependencyProperty.RegisterAttached(
				"HasToolTip",
				typeof(bool),
				typeof(ItemsControlDisplayTooltipBehavior),
				new PropertyMetadata(false));

		public static bool GetHasToolTip(ItemsControl obj)
		{
			return (bool)obj.GetValue(HasToolTipProperty);
		}

		public static void SetHasToolTip(ItemsControl obj, bool value)
		{
			obj.SetValue(HasToolTipProperty, value);
		}
	}
}

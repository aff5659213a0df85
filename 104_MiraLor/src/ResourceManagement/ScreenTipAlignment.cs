/*
 * Defines a nullable attached property for ribbon alignment. When the value is true or false, it
 * is passed to FluentScreenTip and applied again each time the element's tooltip opens. Setting it
 * to null removes the handler.
 */
using System.Windows;
using System.Windows.Controls;

using QuareFen.Wpf.Controls.Behaviors;

namespace MiraLor.ResourceManagement
{
	public static class ScreenTipAlignment
	{
		public static readonly DependencyProperty IsRibbonAlignedProperty =
			DependencyProperty.RegisterAttached(
				"IsRibbonAligned",
				typeof(bool?),
				typeof(ScreenTipAlignment),
				new PropertyMetadata(null, OnIsRibbonAlignedChanged));

		public static bool? GetIsRibbonAligned(DependencyObject element)
		{
			return (bool?)element.GetValue(IsRibbonAlignedProperty);
		}

		public static void SetIsRibbonAligned(DependencyObject element, bool? value)
		{
			element.SetValue(IsRibbonAlignedProperty, value);
		}

		#region Handling

		private static void OnIsRibbonAlignedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not FrameworkElement fe)
			{
				return;
			}
			
			// Unhooks the handler first, so repeated sets never attach it twice and a null value
			// leaves it detached.
			fe.ToolTipOpening -= OnToolTipOpening;
			
			// Only true or false reattach the handler and apply the value. Null only detaches.
			if (e.NewValue is bool isAligned) 
			{
				fe.ToolTipOpening += OnToolTipOpening;
				Apply(fe, isAligned);
			}
		}

		private static void OnToolTipOpening(object sender, ToolTipEventArgs e)
		{
			FrameworkElement fe = (FrameworkElement)sender;

			// Reads the current value at open time, so later changes take effect on the next
			// tooltip.
			if (GetIsRibbonAligned(fe) is bool value)
			{
				Apply(fe, value);
			}
		}

		private static void Apply(FrameworkElement element, bool isRibbonAligned)
		{
			FluentScreenTip.SetIsRibbonAligned(element, isRibbonAligned);
		}

		#endregion
	}
}

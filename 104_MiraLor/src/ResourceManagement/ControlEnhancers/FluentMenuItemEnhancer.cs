/*
 * Adds descriptor tooltips to Fluent menu items. The nearest ItemsControl ancestor can turn this
 * off through its HasToolTip attached property. The tooltip is applied later on the dispatcher,
 * and only to items that have no children at that time.
 */
using System.Windows;
using System.Windows.Controls;

using Fluent;
using QuareFen.Wpf.Controls.Behaviors;


namespace MiraLor.ResourceManagement.ControlEnhancers
{
	/// <summary>
	/// It referes to Fluent.MenuItem
	/// </summary>
	internal class FluentMenuItemEnhancer : MenuItemEnhancer
	{
		internal override bool IsSuitable(DependencyObject control, string controlId)
		{
			return control is Fluent.MenuItem;
		}

		protected override void EnhanceTooltip(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			if (control is Fluent.MenuItem menuItem)
			{
				var itemsControlParent = control.FindParent<ItemsControl>();

				var hasToolTip = true;

				// first check in parent/ancestor 
				if (itemsControlParent != null)
				{
					// When the property is unset or not a bool, the cast yields null and the
					// default of true is kept.
					hasToolTip = itemsControlParent.GetValue(ItemsControlDisplayTooltipBehavior.HasToolTipProperty) as bool? ?? hasToolTip;
				}

				if (hasToolTip)
				{
					// Deferred to the dispatcher, so HasItems is read when the queued work runs
					// rather than now.
					menuItem.Dispatcher.BeginInvoke(() =>
					{
						if (menuItem.HasItems)
						{
							// this is a root or sub root - do not enhance
							return;
						}

						ScreenTipEnhancer.EnhanceToolTip(control, descriptor, false);
					});
				}
			}
		}
	}
}

/*
 * Subscribes the base handler to a RadMenuItem's Click so it can close a RadSplitButton drop-down
 * by clearing IsOpen.
 */
using Telerik.Windows.Controls;

namespace WordApp.Utils.Behaviors
{
	public class CloseSplitButtonDropDownBehavior : CloseBehaviorBase<RadMenuItem, RadSplitButton>
	{
		protected override void AttachToItem()
		{
			base.AssociatedObject.Click += AttachedFunction;
		}

		protected override void DetachFromItem()
		{
			// Mirrors AttachToItem, so the item stops triggering a close.
			base.AssociatedObject.Click -= AttachedFunction;
		}

		protected override void Close(RadSplitButton itemToClose)
		{
			itemToClose.IsOpen = false;
		}
	}
}

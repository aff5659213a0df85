/*
 * Behavior on a RadMenuItem that closes a ContextMenu when the item is clicked. The base class
 * supplies AssociatedObject and the AttachedFunction handler, and this subclass only wires Click
 * and hides the menu.
 */
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace WordApp.Utils.Behaviors
{
    public class CloseContextMenuBehavior : CloseBehaviorBase<RadMenuItem, ContextMenu>
    {
        protected override void AttachToItem()
        {
            base.AssociatedObject.Click += AttachedFunction;
        }

        /// <summary>
        /// Must remove the same delegate that AttachToItem added, or clicks keep reaching the
        /// handler after the behavior is detached.
        /// </summary>
        protected override void DetachFromItem()
        {
            base.AssociatedObject.Click -= AttachedFunction;
        }

        protected override void Close(ContextMenu itemToClose)
        {
            itemToClose.IsOpen = false;
        }
    }
}

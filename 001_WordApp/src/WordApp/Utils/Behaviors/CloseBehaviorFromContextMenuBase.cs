using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WordApp.Utils.Behaviors
{
    /// <summary>
    /// Base of the close behaviours whose item stands in a context menu that the control to close drops down: the
    /// control closed is the nearest TClose at what the menu opened from (its placement target, or that of the popup
    /// that hosts it); with no context menu above the item, nothing is closed.
    /// </summary>
    public abstract class CloseBehaviorFromContextMenuBase<TItem, TClose> : CloseBehaviorBase<TItem, TClose>
        where TItem : DependencyObject
        where TClose : DependencyObject
    {
        protected override TClose FindItemToClose()
        {
            ContextMenu contextMenu = AssociatedObject.FindParent<ContextMenu>(false);
            DependencyObject openedFrom = contextMenu?.PlacementTarget ?? (contextMenu?.Parent as Popup)?.PlacementTarget ?? contextMenu?.Parent;
            return openedFrom?.FindParent<TClose>();
        }
    }
}

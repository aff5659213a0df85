using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace WordApp.Utils.Behaviors
{
    /// <summary>
    /// Base of the behaviours whose item stands in a context menu that the control to close drops down: the derived
    /// class hooks the item's click to AttachedFunction, which finds the context menu that holds the item and closes
    /// the nearest TClose at what the menu opened from (its placement target, or that of the popup that hosts it).
    /// </summary>
    public abstract class CloseBehaviorFromContextMenuBase<TItem, TClose> : Behavior<TItem>
        where TItem : DependencyObject
        where TClose : DependencyObject
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AttachToItem();
        }

        protected override void OnDetaching()
        {
            DetachFromItem();
            base.OnDetaching();
        }

        protected abstract void AttachToItem();

        protected abstract void DetachFromItem();

        protected abstract void Close(TClose itemToClose);

        /// <summary>
        /// With no context menu above the item, or no TClose where it opened from, the click does only the item's own work.
        /// </summary>
        protected void AttachedFunction(object sender, RoutedEventArgs e)
        {
            ContextMenu contextMenu = AssociatedObject.FindParent<ContextMenu>(false);
            DependencyObject openedFrom = contextMenu?.PlacementTarget ?? (contextMenu?.Parent as Popup)?.PlacementTarget ?? contextMenu?.Parent;
            TClose itemToClose = openedFrom?.FindParent<TClose>();
            if (itemToClose != null)
            {
                Close(itemToClose);
            }
        }
    }
}

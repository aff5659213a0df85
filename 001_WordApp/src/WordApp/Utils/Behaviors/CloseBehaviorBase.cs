using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace WordApp.Utils.Behaviors
{
    /// <summary>
    /// Base of the behaviours that close the control holding the item they are attached to: the derived class hooks the
    /// item's click to AttachedFunction, which closes the nearest TClose among the item's ancestors.
    /// </summary>
    public abstract class CloseBehaviorBase<TItem, TClose> : Behavior<TItem>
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

        /// <summary>The control that the click closes: the nearest TClose among the item's ancestors.</summary>
        protected virtual TClose FindItemToClose()
        {
            return AssociatedObject.FindParent<TClose>(false);
        }

        /// <summary>
        /// With no TClose to close, the click does only the item's own work.
        /// </summary>
        protected void AttachedFunction(object sender, RoutedEventArgs e)
        {
            TClose itemToClose = FindItemToClose();
            if (itemToClose != null)
            {
                Close(itemToClose);
            }
        }
    }
}

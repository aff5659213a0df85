/*
 * A behavior for a ListBox that selects the item under the pointer on a left or right mouse press,
 * even when a control inside that item has already handled the press. Handlers are added when the
 * behavior attaches and removed when it detaches. Both buttons go through one lookup, which walks
 * up from the element actually hit to its enclosing ListBoxItem.
 */
using Microsoft.Xaml.Behaviors;
using QuareFen.Wpf.Controls;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Wpf.Controls.Behaviors
{
    public class SelectListBoxItemOnClickOnChildControl : Microsoft.Xaml.Behaviors.Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            // Passing true for handledEventsToo lets the behavior still see presses that a button
            // or text box inside the item has marked handled.
            this.AssociatedObject.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, new RoutedEventHandler(LisBoxItem_OnPreviewMouseLeftButtonDown), true);
            this.AssociatedObject.AddHandler(UIElement.PreviewMouseRightButtonDownEvent, new RoutedEventHandler(LisBoxItem_OnPreviewMouseRightButtonDown), true);
        }

        protected override void OnDetaching()
        {
            // RemoveHandler works with a fresh delegate because delegates to the same method on
            // the same instance compare equal.
            this.AssociatedObject.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent, new RoutedEventHandler(LisBoxItem_OnPreviewMouseLeftButtonDown));
            this.AssociatedObject.RemoveHandler(UIElement.PreviewMouseRightButtonDownEvent, new RoutedEventHandler(LisBoxItem_OnPreviewMouseRightButtonDown));

            base.OnDetaching();
        }

        private void LisBoxItem_OnPreviewMouseRightButtonDown(object s, RoutedEventArgs e)
        {
            SetIsSelected(s, e);
        }

        private void LisBoxItem_OnPreviewMouseLeftButtonDown(object s, RoutedEventArgs e)
        {
            SetIsSelected(s, e);
        }

        private void SetIsSelected(object s, RoutedEventArgs e)
        {
            DependencyObject source = e.OriginalSource as DependencyObject;
            if (source != null)
            {
                // If the element hit has no ListBoxItem ancestor, nothing is selected.
                ListBoxItem hitItem = source.FindParent<ListBoxItem>(false);
                if (hitItem != null)
                {
                    // Only the selection changes. The event is not marked handled, so the child
                    // control still gets the press.
                    hitItem.IsSelected = true;
                }
            }
        }
    }
}

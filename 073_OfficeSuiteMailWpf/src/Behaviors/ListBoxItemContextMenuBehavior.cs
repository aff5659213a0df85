/*
 * Lets a ListBoxItem show a ContextMenu held in an attached property, and assigns the menu to the
 * item only while it is open. Setting a non-null menu on a ListBoxItem subscribes weakly to the
 * item's ContextMenuOpening event. That handler aims the menu at the item, sets it as the item's
 * ContextMenu and opens it. A one-shot Closed handler then removes the assignment again.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Mail.Wpf.Behaviors
{
    public class ListBoxItemContextMenuBehavior
    {
        public static readonly DependencyProperty ContextMenuProperty =
            DependencyProperty.RegisterAttached("ContextMenu", typeof(ContextMenu), typeof(ListBoxItemContextMenuBehavior),
                new PropertyMetadata(OnContextMenuPropertyChanged));

        public static ContextMenu GetContextMenu(DependencyObject obj)
        {
            return (ContextMenu)obj.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(DependencyObject obj, ContextMenu value)
        {
            obj.SetValue(ContextMenuProperty, value);
        }

        private static void OnContextMenuPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value, or a target that is not a ListBoxItem, subscribes nothing.
            if (e.NewValue != null)
                if (d is ListBoxItem listBoxItem)
                    WeakEventManager<ListBoxItem, System.Windows.Controls.ContextMenuEventArgs>.AddHandler(listBoxItem, "ContextMenuOpening", OnContextMenuOpening);
        }


        private static void OnContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            var contextMenu = GetContextMenu(sender as DependencyObject);

            if (contextMenu != null)
            {
                if (sender is ListBoxItem listBoxItem)
                {
                    contextMenu.PlacementTarget = listBoxItem;
                    listBoxItem.ContextMenu = contextMenu;
                    // Declared before the lambda is assigned so that the lambda can unsubscribe
                    // itself, which makes it run once per opening.
                    RoutedEventHandler contextMenuClosedEventHandler = null!;
                    contextMenuClosedEventHandler = (object s, RoutedEventArgs ev) =>
                    {
                        contextMenu.Closed -= contextMenuClosedEventHandler;

                        if (s is ContextMenu closingContextMenu)
                        {
                            contextMenu.IsOpen = false;
                            // The item's menu is cleared only if the item still holds the menu
                            // that just closed.
                            if (listBoxItem.ContextMenu == closingContextMenu)
                            {
                                contextMenu.PlacementTarget = null;
                                listBoxItem.ContextMenu = null;
                            }

                        }

                    };
                    contextMenu.Closed += contextMenuClosedEventHandler;
                    contextMenu.IsOpen = true;
                    // Handled stops WPF from opening the ContextMenu itself, since the menu has
                    // already been opened here.
                    e.Handled = true;
                }

            }

        }

        private static void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {

        }


    }
}

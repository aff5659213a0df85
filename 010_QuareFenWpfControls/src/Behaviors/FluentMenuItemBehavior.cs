/*
 * Adds an OpenSubMenuOnEnter attached bool for Fluent menu items. When it is true, pressing Enter
 * on an item that has children and a closed submenu opens the submenu and focuses its first
 * visible generated item container. The key is marked handled so that Enter is not processed
 * further.
 */
using Fluent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Behaviors
{
    public class FluentMenuItemBehavior
    {
        public static readonly DependencyProperty OpenSubMenuOnEnterProperty =
            DependencyProperty.RegisterAttached("OpenSubMenuOnEnter", typeof(bool), typeof(FluentMenuItemBehavior), new PropertyMetadata(false, OnOpenSubMenuOnEnterChanged));

        public static bool GetOpenSubMenuOnEnter(DependencyObject obj)
        {
            return (bool)obj.GetValue(OpenSubMenuOnEnterProperty);
        }

        public static void SetOpenSubMenuOnEnter(DependencyObject obj, bool value)
        {
            obj.SetValue(OpenSubMenuOnEnterProperty, value);
        }

        /// <summary>
        /// Subscribes the Enter handler when the setting is turned on and removes it when it is
        /// turned off.
        /// </summary>
        private static void OnOpenSubMenuOnEnterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fluentMenuItem = d as Fluent.MenuItem;

            if (fluentMenuItem != null)
            {
                // Removing the handler first and adding it back only for true keeps at most one
                // subscription per item; removing an absent handler does nothing.
                fluentMenuItem.PreviewKeyDown -= FluentMenuItem_PreviewKeyDown;

                if ((bool)e.NewValue)
                {
                    fluentMenuItem.PreviewKeyDown += FluentMenuItem_PreviewKeyDown;
                }
            }
        }

        private static void FluentMenuItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var fluentMenuItem = sender as Fluent.MenuItem;

            // Enter on an item whose submenu is already open, or that has no items, falls through
            // untouched.
            if (fluentMenuItem != null && e.Key == Key.Enter && fluentMenuItem.HasItems && !fluentMenuItem.IsSubmenuOpen)
            {
                fluentMenuItem.IsSubmenuOpen = true;

                FocusFirstVisibleUIElementInSubMenu(fluentMenuItem);

                e.Handled = true;
            }
        }

        private static void FocusFirstVisibleUIElementInSubMenu(Fluent.MenuItem fluentMenuItem)
        {
            // ContainerFromIndex returns null for items whose containers have not been generated
            // yet, so those are skipped; if no container qualifies, the submenu stays open without
            // any focus change.
            for (int i = 0; i < fluentMenuItem.Items.Count; i++)
            {
                var childFrameworkElement = fluentMenuItem.ItemContainerGenerator.ContainerFromIndex(i) as UIElement;

                if (childFrameworkElement != null && childFrameworkElement.IsVisible)
                {
                    childFrameworkElement.Focus();
                    break;
                }
            }
        }
    }
}

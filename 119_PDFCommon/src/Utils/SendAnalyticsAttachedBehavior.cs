/*
 * Attaches a click hook to Fluent menu items, WPF buttons and Fluent drop-down buttons whenever
 * the ClickAnalytics value changes, using the element's Click event, or PreviewMouseLeftButtonDown
 * for drop-downs. The shared handler only clears the routed event's Handled flag.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Fluent;
using MenuItem = Fluent.MenuItem;

namespace PDFCommon.Utils
{
    public static class SendAnalyticsAttachedBehavior
    {
        /// <summary>
        /// Defaults to None, and the callback runs on every change of the value, whatever the new
        /// value is.
        /// </summary>
        public static readonly DependencyProperty ClickAnalyticsProperty =
           DependencyProperty.RegisterAttached("ClickAnalytics",
                                               typeof(ClickAnalytics),
                                               typeof(SendAnalyticsAttachedBehavior),
                                               new PropertyMetadata(ClickAnalytics.None, ClickAnalyticsCallback));

        public static ClickAnalytics GetClickAnalytics(DependencyObject d)
        {
            return (ClickAnalytics)d.GetValue(ClickAnalyticsProperty);
        }

        public static void SetClickAnalytics(DependencyObject d, ClickAnalytics value)
        {
            d.SetValue(ClickAnalyticsProperty, value);
        }

        private static void ClickAnalyticsCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MenuItem menuItem)
            {
                // Removing before adding keeps exactly one subscription when the value changes
                // repeatedly.
                menuItem.Click -= ButtonClick;
                menuItem.Click += ButtonClick;
            }
            else if (d is ButtonBase button)
            {
                button.Click -= ButtonClick;
                button.Click += ButtonClick;
            }
            else if (d is DropDownButton dropDownButton)
            {
                // The method-group conversion to MouseButtonEventHandler works because ButtonClick
                // accepts the base RoutedEventArgs.
                dropDownButton.PreviewMouseLeftButtonDown -= ButtonClick;
                dropDownButton.PreviewMouseLeftButtonDown += ButtonClick;
            }
        }

        private static void ButtonClick(object sender, RoutedEventArgs e)
        {
            // Leaves the event unhandled, so later handlers along the route still receive it.
            e.Handled = false;
        }
    }
}

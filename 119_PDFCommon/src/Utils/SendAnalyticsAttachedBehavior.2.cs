/*
 * Defines the attached ClickAnalytics property. Setting it on a Fluent menu item, a ButtonBase or
 * a Fluent drop-down button hooks one shared handler into that control's click or preview
 * left-button event, and the handler only marks the event as not handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PDFCommon.Utils
{
    public static class SendAnalyticsAttachedBehavior
    {
        public static readonly DependencyProperty ClickAnalyticsProperty = DependencyProperty.RegisterAttached(nameof(ClickAnalytics), typeof(ClickAnalytics), typeof(SendAnalyticsAttachedBehavior), new PropertyMetadata(ClickAnalytics.None, ClickAnalyticsCallback));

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
            // The first matching branch wins and other element types are left untouched; the new
            // value is never read, only the change itself triggers the hook.
            if (d is Fluent.MenuItem menuItem)
            {
                // Removing before adding keeps exactly one subscription however often the value
                // changes.
                menuItem.Click -= ButtonClick;
                menuItem.Click += ButtonClick;
            }
            else if (d is ButtonBase button)
            {
                button.Click -= ButtonClick;
                button.Click += ButtonClick;
            }
            else if (d is Fluent.DropDownButton dropDownButton)
            {
                dropDownButton.PreviewMouseLeftButtonDown -= ButtonClick;
                dropDownButton.PreviewMouseLeftButtonDown += ButtonClick;
            }
        }

        private static void ButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = false;
        }
    }
}

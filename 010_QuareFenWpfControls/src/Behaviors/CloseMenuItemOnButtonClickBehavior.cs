using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Behaviors
{
    /// <summary>
    /// Fires a mouse up event when a (repeat) button is clicked so that dropdowns from that button are closed.
    /// Needed for repeat buttons that do not close dropdowns which can cause the scrolling to not work as expected.
    /// </summary>
    public class CloseMenuItemOnButtonClickBehavior
    {
        /// <summary>
        /// Identifies the CloseMenuItemOnButtonClickBehavior.IsEnabled avalon dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
            "IsEnabled",
            typeof(bool),
            typeof(CloseMenuItemOnButtonClickBehavior),
            new PropertyMetadata(
                false,
                OnIsEnabledChanged));

        /// <summary>
        /// Gets a value that indicates whether the behavior wherein the dropdown from a button closes
        /// all the way to the ribbon when the button is clicked is enabled.
        /// <remarks>
        /// It fires a mouse up event since the button used doesn't fire up also.
        /// </remarks>
        /// </summary>
        /// <param name="obj">The DependencyObject.</param>
        /// <returns>true if the behavior is enabled; otherwise, false.</returns>
        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        /// <summary>
        /// Sets a value that indicates whether the behavior wherein the dropdown from a button closes
        /// all the way to the ribbon when the button is clicked is enabled.
        /// <remarks>
        /// It fires a mouse up event since the button used doesn't fire up also.
        /// </remarks>
        /// </summary>
        /// <param name="obj">The DependencyObject.</param>
        /// <param name="value">true if the behavior is enabled; otherwise, false.</param>
        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// The handler is registered with handledEventsToo set to true, so clicks already marked as
        /// handled by the button still reach it.
        /// </summary>
        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element)
            {
                if ((bool)e.NewValue)
                {
                    element.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(RaiseMouseUpEvent), true);
                }
                else
                {
                    element.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(RaiseMouseUpEvent));
                }
            }
        }

        private static void RaiseMouseUpEvent(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                // A click that comes from a RepeatButton, such as a scroll arrow, is skipped so
                // that scrolling inside the drop-down does not close it.
                if (!(e.OriginalSource is RepeatButton))
                {
                    // A synthetic left-button MouseUp is raised from this element so that handlers
                    // listening for mouse up, such as the dismiss behaviours, close the drop-down.
                    var eventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                    {
                        RoutedEvent = Mouse.MouseUpEvent,
                        Source = element
                    };
                    element.RaiseEvent(eventArgs);
                }
            }
        }
    }
}

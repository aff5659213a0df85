using Fluent;
using System.Windows;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Behaviors
{
    /// <summary>
    /// Closes a Fluent DropDownButton when clicking on an element inside its dropdown content if the
    /// clicked element doesn't handle the mouse down event.
    /// </summary>
    public class CloseDropDownButtonOnMouseDownBehavior
    {
        /// <summary>
        /// Identifies the CloseDropDownButtonOnMouseDownBehavior.IsEnabled avalon dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
            "IsEnabled",
            typeof(bool),
            typeof(CloseDropDownButtonOnMouseDownBehavior),
            new PropertyMetadata(
                false,
                OnIsEnabledChanged));

        /// <summary>
        /// Gets a value that indicates whether the behavior wherein the Fluent DropDownButton closes when clicking
        /// on an element inside its dropdown is enabled.
        /// </summary>
        /// <param name="obj">The DependencyObject.</param>
        /// <returns>true if the behavior is enabled; otherwise, false.</returns>
        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        /// <summary>
        /// Sets a value that indicates whether the behavior wherein the Fluent DropDownButton closes when clicking
        /// on an element inside its dropdown is enabled.
        /// </summary>
        /// <param name="obj">The DependencyObject.</param>
        /// <param name="value">true if the behavior is enabled; otherwise, false.</param>
        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// Setting true twice adds the handler twice, so one press would dismiss twice; setting
        /// false removes one subscription.
        /// </summary>
        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement element)
            {
                if (e.NewValue is bool isEnabled && isEnabled)
                {
                    element.MouseDown += Element_PreviewMouseDown;
                }
                else
                {
                    element.MouseDown -= Element_PreviewMouseDown;
                }
            }
        }

        /// <summary>
        /// The bubbling event only arrives here when the clicked element did not handle
        /// the press, so the dismissal runs only for unhandled clicks.
        /// </summary>
        private static void Element_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            PopupService.RaiseDismissPopupEvent(sender, DismissPopupMode.Always);
        }
    }
}

using Fluent;
using System.Windows;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Behaviors
{
    /// <summary>
    /// Closes a Fluent DropDownButton when clicking on an element inside its dropdown content if the
    /// clicked element doesn't handle the mouse up event.
    /// </summary>
    public class CloseDropDownButtonOnMouseUpBehavior
    {
        /// <summary>
        /// Identifies the CloseDropDownButtonOnMouseUpBehavior.IsEnabled avalon dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
            "IsEnabled",
            typeof(bool),
            typeof(CloseDropDownButtonOnMouseUpBehavior),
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
        /// Setting true twice adds the handler twice; setting false removes one subscription.
        /// </summary>
        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement element)
            {
                if (e.NewValue is bool isEnabled && isEnabled)
                {
                    element.MouseUp += Element_PreviewMouseUp;
                }
                else
                {
                    element.MouseUp -= Element_PreviewMouseUp;
                }
            }
        }

        /// <summary>
        /// The popup is dismissed on release rather than press, which lets the clicked element see
        /// the full click first.
        /// </summary>
        private static void Element_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            PopupService.RaiseDismissPopupEvent(sender, DismissPopupMode.Always);
        }
    }
}

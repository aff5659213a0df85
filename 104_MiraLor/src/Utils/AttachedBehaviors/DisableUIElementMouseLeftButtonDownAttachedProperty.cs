/*
 * While the attached IsEnabled flag is true on a UIElement, every left mouse button press on it is
 * marked handled. Handlers further along the bubbling route that do not ask for handled events
 * then never see it. Targets that are not UIElements are ignored.
 */
using System.Windows;
using System.Windows.Input;

namespace MiraLor.Utils.AttachedBehaviors
{
    public class DisableUIElementMouseLeftButtonDownAttachedProperty
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached(
            "IsEnabled",
            typeof(bool),
            typeof(DisableUIElementMouseLeftButtonDownAttachedProperty),
            new PropertyMetadata(false, OnChanged));
        public static bool GetIsEnabled(UIElement obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(UIElement obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }
        private static void OnChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
        {
            var uieObject = d as UIElement;
            if (uieObject != null)
            {
                // The callback runs only when the value actually changes, so alternating true and
                // false adds and removes a single subscription rather than stacking them.
                if ((bool)e.NewValue)
                {
                    uieObject.MouseLeftButtonDown += Element_MouseLeftButtonDown;
                }
                else
                {
                    uieObject.MouseLeftButtonDown -= Element_MouseLeftButtonDown;
                }
            }
        }

        private static void Element_MouseLeftButtonDown(object sender,
            MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}

/*
 * When the attached IsEnabled flag is set on a UIElement, its LostMouseCapture events are
 * swallowed under three conditions: the left button is still down, capture has moved inside the
 * element, and the element reports a true IsOpen property. That check uses reflection, so it works
 * on any type exposing a public bool IsOpen.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Utils.AttachedBehaviors
{
    public class HandleLostCaptureBehavior
    {
        private const string IsOpenProperty = "IsOpen";

        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled",
            typeof(bool),
            typeof(HandleLostCaptureBehavior),
            new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        private static void OnIsEnabledChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement uiElement)
            {
                if ((bool)e.NewValue)
                {
                    uiElement.LostMouseCapture += Button_LostMouseCapture;
                }
                else
                {
                    uiElement.LostMouseCapture -= Button_LostMouseCapture;
                }
            }
        }

        private static void Button_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // IsMouseCaptureWithin being true here means capture passed to the element or a
            // descendant, not elsewhere.
            if (sender is UIElement element 
                && e.LeftButton == MouseButtonState.Pressed 
                && element.IsMouseCaptureWithin)
            {
                // GetProperty with a bool return type yields null when no matching property
                // exists, so isOpen stays null and the event passes through untouched.
                object isOpen = sender.GetType().GetProperty(IsOpenProperty, typeof(bool))?.GetValue(sender);
                if (isOpen != null && ((bool)isOpen))
                {
                    e.Handled = true;
                }
            }
        }
    }
}

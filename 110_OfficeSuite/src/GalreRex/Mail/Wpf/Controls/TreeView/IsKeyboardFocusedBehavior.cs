/*
 * Provides an attached two-way bool? that tracks an element's keyboard focus and can also move
 * focus to the element when a binding sets it. The first assignment from null hooks
 * GotKeyboardFocus and LostKeyboardFocus, so focus changes write back true or false. Setting the
 * value to true moves focus unless focus is already inside the element. A disabled or hidden
 * element defers the attempt to IsEnabledChanged or IsVisibleChanged handlers, which unhook
 * themselves once they succeed. Focus is applied only inside a parent ListBox, whose selection
 * mode is toggled around the call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalreRex.Framework.Wpf;

namespace GalreRex.Mail.Wpf.Controls.TreeView
{
    public static class IsKeyboardFocusedBehavior
    {
        public static readonly DependencyProperty IsKeyboardFocusedProperty = DependencyProperty.RegisterAttached(
            "IsKeyboardFocused",
            typeof(bool?),
            typeof(IsKeyboardFocusedBehavior),
            new FrameworkPropertyMetadata(IsKeyboardFocusedChanged) { BindsTwoWayByDefault = true });

        private static void IsKeyboardFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = (FrameworkElement)d;

            if (e.OldValue == null)
            {
                // wire up event handlers the first time through
                frameworkElement.GotKeyboardFocus += FrameworkElement_GotFocus;
                frameworkElement.LostKeyboardFocus += FrameworkElement_LostFocus;
            }

            if (frameworkElement.IsEnabled)
            {
                if (!frameworkElement.IsVisible)
                {
                    // A hidden element cannot take focus yet, so IsVisibleChanged retries once the
                    // element shows; the attempt below still runs immediately as well.
                    frameworkElement.IsVisibleChanged += IsVisibleChanged;
                }

                // Checking IsKeyboardFocusWithin skips refocusing when focus is already inside,
                // for example when the true came from the GotFocus handler writing the value back.
                if ((bool?)e.NewValue == true && !frameworkElement.IsKeyboardFocusWithin)
                {
                    SetKeyboardFocus(frameworkElement);
                }
            }
            else
            {
                // A disabled element cannot receive focus, so the attempt waits until
                // IsEnabledChanged reports the element enabled while the property is still true.
                frameworkElement.IsEnabledChanged += IsEnabledChanged;
            }
        }

        private static void SetKeyboardFocus(FrameworkElement frameworkElement)
        {
            // When no ListBox ancestor is found, focus is not moved at all.
            var listBox = frameworkElement.FindParent<ListBox>();

            if (listBox != null)
            {
                try
                {
                    // force the binding by changing the selection mode
                    // to multiple first and back to single afterwards
                    listBox.SelectionMode = SelectionMode.Multiple;
                    Keyboard.Focus(frameworkElement);
                }
                finally
                {
                    // The finally block restores Single even if Focus throws, so the list is not
                    // left in multi-select mode.
                    listBox.SelectionMode = SelectionMode.Single;
                }
            }
        }

        private static void IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = (FrameworkElement)sender;

            if (frameworkElement.IsEnabled && (bool?)((FrameworkElement)sender).GetValue(IsKeyboardFocusedProperty) == true)
            {
                // The handler unsubscribes only when it applies focus, so enabling the element
                // while the value is false keeps it waiting for a later change.
                frameworkElement.IsEnabledChanged -= IsEnabledChanged;
                SetKeyboardFocus(frameworkElement);
            }
        }

        private static void IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = (FrameworkElement)sender;

            if (frameworkElement.IsVisible && (bool?)((FrameworkElement)sender).GetValue(IsKeyboardFocusedProperty) == true)
            {
                frameworkElement.IsVisibleChanged -= IsVisibleChanged;
                SetKeyboardFocus(frameworkElement);
            }
        }

        private static void FrameworkElement_GotFocus(object sender, RoutedEventArgs e)
        {
            // GotKeyboardFocus bubbles up from children, so a child taking focus also sets the
            // value to true.
            if ((sender as FrameworkElement).IsKeyboardFocusWithin)
            {
                ((FrameworkElement)sender).SetValue(IsKeyboardFocusedProperty, true);
            }
        }

        private static void FrameworkElement_LostFocus(object sender, RoutedEventArgs e)
        {
            // Moving focus between two children of the element leaves the value true, because
            // focus is still within the element.
            if (!(sender as FrameworkElement).IsKeyboardFocusWithin)
            {
                ((FrameworkElement)sender).SetValue(IsKeyboardFocusedProperty, false);
            }
        }

        public static bool? GetIsKeyboardFocused(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (bool?)element.GetValue(IsKeyboardFocusedProperty);
        }

        public static void SetIsKeyboardFocused(DependencyObject element, bool? value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(IsKeyboardFocusedProperty, value);
        }
    }
}

/*
 * Attached nullable-bool property that ties an element's keyboard focus to a value that binds
 * two-way by default. Setting it to true moves focus to the element, and waits first if the
 * element is disabled or hidden. The first assignment also hooks the element's focus events, which
 * write true or false back as focus enters or leaves its subtree. Focus is moved only for elements
 * that sit inside a ListBox.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    public static class IsKeyboardFocusedBehavior
    {
        public static bool? GetIsKeyboardFocused(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (bool?)element.GetValue(IsKeyboardFocusedProperty);
        }

        public static void SetIsKeyboardFocused(DependencyObject element, bool? value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(IsKeyboardFocusedProperty, value);
        }

        public static readonly DependencyProperty IsKeyboardFocusedProperty =
            DependencyProperty.RegisterAttached("IsKeyboardFocused", typeof(bool?), typeof(IsKeyboardFocusedBehavior),
                new FrameworkPropertyMetadata(IsKeyboardFocusedChanged) { BindsTwoWayByDefault = true });


        /// <summary>
        /// The target must be a FrameworkElement, because any other type fails this cast. The
        /// default value is null, so the focus handlers are hooked on the first assignment.
        /// </summary>
        private static void IsKeyboardFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uiElement = (FrameworkElement)d;

            if (e.OldValue == null)
            {
                uiElement.GotKeyboardFocus += FrameworkElement_GotFocus;
                uiElement.LostKeyboardFocus += FrameworkElement_LostFocus;
            }

            if (uiElement.IsEnabled)
            {
                if (!uiElement.IsVisible)
                {
                    uiElement.IsVisibleChanged += IsVisibleChanged;
                }

                if (e.NewValue is bool && (bool)e.NewValue && !uiElement.IsKeyboardFocusWithin)
                {
                    SetKeyboardFocus(uiElement);
                }
            }
            else
            {
                // No focus is attempted while the element is disabled. The handler waits until it
                // is enabled and then focuses it if the property is still true.
                uiElement.IsEnabledChanged += IsEnabledChanged;
            }
        }

        private static void SetKeyboardFocus(FrameworkElement frameworkElement)
        {
            // Without an ancestor ListBox, nothing is focused.
            ListBox ownerList = frameworkElement.FindParent<ListBox>(false);
            if (ownerList != null)
            {
                try
                {
                    // Focus is given while the list is in Extended mode. The finally block then
                    // sets Single even if focusing throws, whatever mode the list had before.
                    ownerList.SelectionMode = SelectionMode.Extended;
                    Keyboard.Focus(frameworkElement);
                }
                finally
                {
                    ownerList.SelectionMode = SelectionMode.Single;
                }
            }
        }

        private static void IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var uiElement = (FrameworkElement)sender;

            if (uiElement.IsEnabled && (bool?)((FrameworkElement)sender).GetValue(IsKeyboardFocusedProperty) == true)
            {
                // The handler unhooks itself only after it succeeds, so it keeps listening while
                // the element is enabled with the property false or null.
                uiElement.IsEnabledChanged -= IsEnabledChanged;
                SetKeyboardFocus(uiElement);
            }
        }

        private static void IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var uiElement = (FrameworkElement)sender;

            if (uiElement.IsVisible && (bool?)((FrameworkElement)sender).GetValue(IsKeyboardFocusedProperty) == true)
            {
                uiElement.IsVisibleChanged -= IsVisibleChanged;
                SetKeyboardFocus(uiElement);
            }
        }

        private static void FrameworkElement_GotFocus(object sender, RoutedEventArgs e)
        {
            // Keyboard focus events bubble, so this also runs when a descendant gains focus, and
            // the check records true for focus anywhere in the subtree.
            if ((sender as FrameworkElement).IsKeyboardFocusWithin)
            {
                ((FrameworkElement)sender).SetValue(IsKeyboardFocusedProperty, true);
            }
        }

        private static void FrameworkElement_LostFocus(object sender, RoutedEventArgs e)
        {
            // Moving focus between descendants keeps IsKeyboardFocusWithin true, so false is
            // written only when focus leaves the whole subtree.
            if (!(sender as FrameworkElement).IsKeyboardFocusWithin)
            {
                ((FrameworkElement)sender).SetValue(IsKeyboardFocusedProperty, false);
            }
        }
    }
}

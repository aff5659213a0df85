/*
 * Gives an element an attached IsEnabled property that adds keyboard handling for an open Fluent
 * drop-down. Turning it on hooks PreviewKeyDown and, on a DropDownButton, DropDownOpened; turning
 * it off unhooks both. While the drop-down is open every key is swallowed, and Escape also closes
 * the drop-down.
 */
using Fluent;
using System;
using System.Windows;
using System.Windows.Input;
using DropDownButton = Fluent.DropDownButton;
using UIElement = System.Windows.UIElement;
using KeyEventHandler = System.Windows.Input.KeyEventHandler;

namespace MiraLor
{
    public class HandleKeyDownInContextMenuBehavior
    {
        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// The default is false, so the callback runs only when the value actually changes, and the
        /// callback then casts the target to UIElement.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool),
                typeof(HandleKeyDownInContextMenuBehavior),
                new PropertyMetadata(false, OnClosablePropertyChanged));

        private static void OnClosablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false)
            {
                ((UIElement)d).PreviewKeyDown -= HandleKeyDownInContextMenuBehavior_PreviewKeyDown;
                if (d is DropDownButton dropDownButton)
                {
                    dropDownButton.DropDownOpened -= DropDownOpened;
                }
            }
            else
            {
                ((UIElement)d).PreviewKeyDown -= HandleKeyDownInContextMenuBehavior_PreviewKeyDown;
                ((UIElement)d).PreviewKeyDown += HandleKeyDownInContextMenuBehavior_PreviewKeyDown;
                if (d is DropDownButton btn)
                {
                    btn.DropDownOpened -= DropDownOpened;
                    btn.DropDownOpened += DropDownOpened;
                }
            }
        }

        /// <summary>
        /// The button takes focus when its drop-down opens, so the PreviewKeyDown handler sees the
        /// keys pressed after that.
        /// </summary>
        private static void DropDownOpened(object sender, EventArgs e)
        {
            (sender as UIElement)?.Focus();
        }

        private static void HandleKeyDownInContextMenuBehavior_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is DropDownButton button && button.IsDropDownOpen)
            {
                if (e.Key == Key.Escape)
                {
                    button.IsDropDownOpen = false;
                }
                // Every key is marked handled, not only Escape, so no key reaches other handlers
                // while the drop-down is open.
                e.Handled = true;
            }
        }
    }
}

/*
 * An attached behavior: once HasContextMenu is set true on a ComboBox, it watches for keyboard
 * focus moving from that combo box to a ContextMenu. When the menu later closes, it decides
 * whether the dropdown stays open. A normal close shuts the dropdown. A close after Escape keeps
 * the dropdown open and gives focus back to the element that lost it. The combo box, the saved
 * focus and the Escape flag are static, so every combo box using the behavior shares them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor
{
    public class ComboBoxCloseBehavior
    {
        public static readonly DependencyProperty HasContextMenuProperty =
            DependencyProperty.RegisterAttached("HasContextMenu", typeof(bool), typeof(ComboBoxCloseBehavior), new PropertyMetadata(false, OnHasContextMenuChanged));

        private static ComboBox comboBoxToClose;

        /// <summary>
        /// Defaults to true, so a menu closed without Escape also closes the dropdown.
        /// </summary>
        private static bool shouldClose = true;

        private static IInputElement oldFocus = null;

        public static bool GetHasContextMenu(ComboBox obj)
        {
            return (bool)obj.GetValue(HasContextMenuProperty);
        }

        public static void SetHasContextMenu(ComboBox obj, bool value)
        {
            obj.SetValue(HasContextMenuProperty, value);
        }

        private static void OnHasContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true subscribes the focus handler.
            if (e.NewValue is bool && (bool)e.NewValue == true)
            {
                (d as ComboBox).LostKeyboardFocus += ComboBox_LostKeyboardFocus;
            }
        }

        private static void ComboBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus is ContextMenu)
            {
                oldFocus = e.OldFocus;
                comboBoxToClose = sender as ComboBox;
                ContextMenu ctx = e.NewFocus as ContextMenu;
                // Both handlers are removed again in ContextMenu_Closed.
                ctx.Closed += ContextMenu_Closed;
                ctx.PreviewKeyDown += ContextMenu_PreviewKeyDown;
            }
        }

        private static void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            ContextMenu ctx = sender as ContextMenu;
            if (ctx != null)
            {
                ctx.Closed -= ContextMenu_Closed;
                ctx.PreviewKeyDown -= ContextMenu_PreviewKeyDown;
                if (comboBoxToClose != null)
                {
                    // After Escape, shouldClose is false, so the dropdown is set open and focus
                    // returns to oldFocus; otherwise the dropdown is set closed.
                    comboBoxToClose.IsDropDownOpen = !shouldClose;
                    if(!shouldClose && oldFocus != null)
                    {
                        Keyboard.Focus(oldFocus);
                    }
                }
            }

            // The flag is reset after every close, so an Escape counts only for the menu it was
            // pressed in.
            shouldClose = true;
        }

        private static void ContextMenu_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                shouldClose = false;
            }
        }
    }
}

/*
 * MenuItem whose submenu is held open while the mouse is over it or keyboard focus is inside it,
 * and whose arrow and Tab keys move focus between elements. Mouse and focus changes re-run the
 * IsSubmenuOpen coercion, and keys that actually move focus are marked handled, with Left also
 * closing the parent item's open submenu; other keys go to the normal MenuItem handling. Left and
 * Right are swapped under right-to-left flow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.MenuItems
{
    public class MenuGroupItem : MenuItem
    {
        static MenuGroupItem()
        {
            Type thisType = typeof(MenuGroupItem);

            KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(
                typeof(MenuGroupItem),
                new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));

            IsSubmenuOpenProperty.OverrideMetadata(thisType, new FrameworkPropertyMetadata(
                    false,
                    null,
                    CoerceIsSubmenuOpen));
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // Re-evaluating the coercion lets a pending close take effect once the pointer leaves
            // and focus is gone, and forces the submenu open when they return.
            CoerceValue(IsSubmenuOpenProperty);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            CoerceValue(IsSubmenuOpenProperty);
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);

            CoerceValue(IsSubmenuOpenProperty);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            bool handled = false;

            // A key already handled elsewhere is not used for focus movement.
            if (!e.Handled)
            {
                handled = this.KeyPressed(e.Key);
            }

            if (handled)
            {
                e.Handled = true;
                CloseParentSubMenuIfNeeded(e.Key);
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        private void CloseParentSubMenuIfNeeded(Key key)
        {
            // Checked after the swap, so under right-to-left flow it is the Right key that closes
            // the parent.
            key = this.SwitchKeyIfNecessary(key);

            if (key == Key.Left)
            {
                // The MenuItem returned by FindParent is the one whose submenu gets closed.
                MenuItem parentMenuItem = this.FindParent<MenuItem>(false);
                if (parentMenuItem != null && parentMenuItem.IsSubmenuOpen)
                {
                    parentMenuItem.IsSubmenuOpen = false;
                }
            }
        }

        private FocusNavigationDirection KeyToTraversalDirection(Key key)
        {
            switch (key)
            {
                case Key.Left:
                    return FocusNavigationDirection.Left;
                case Key.Up:
                    return FocusNavigationDirection.Up;
                case Key.Right:
                    return FocusNavigationDirection.Right;
                case Key.Down:
                    return FocusNavigationDirection.Down;
                case Key.Tab:
                    return (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift
                        ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next;

                default:
                    // Not reached from KeyPressed, which passes only the five keys above.
                    throw new NotSupportedException();
            }
        }

        private bool KeyPressed(Key key)
        {
            key = this.SwitchKeyIfNecessary(key);

            if ((key == Key.Left || key == Key.Right ||
                key == Key.Up || key == Key.Down ||
                 key == Key.Tab))
            {
                var direction = this.KeyToTraversalDirection(key);
                // Focus moves from the focused element, or from this item when the focused element
                // is not a UIElement; a failed move leaves the key to the base MenuItem.
                if (((Keyboard.FocusedElement as UIElement) ?? this).MoveFocus(new TraversalRequest(direction)))
                {
                    return true;
                }
            }

            return false;
        }

        private Key SwitchKeyIfNecessary(Key key)
        {
            if (this.FlowDirection == FlowDirection.RightToLeft)
            {
                if (key == Key.Left)
                {
                    key = Key.Right;
                }
                else if (key == Key.Right)
                {
                    key = Key.Left;
                }
            }

            return key;
        }

        /// <summary>
        /// A false request becomes true while the mouse is over the item or focus is within it;
        /// true always stays true. Example: a close requested while the pointer hovers yields true,
        /// so the submenu stays open.
        /// </summary>
        private static object CoerceIsSubmenuOpen(DependencyObject d, object value)
        {
            MenuGroupItem item = (MenuGroupItem)d;

            return ((bool)value == false) ? item.IsMouseOver ||
                item.IsKeyboardFocusWithin : true;
        }
    }
}

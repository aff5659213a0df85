using System;
using System.Windows.Input;

namespace WordApp
{
    /// <summary>
    /// The keys that switch the paragraph's direction, as in the system's text boxes: Ctrl with the right Shift
    /// switches it to right to left, Ctrl with the left Shift to left to right, when the Shift is released while only
    /// Ctrl stays down and no other key was pressed during the chord. The page view hands it its keys.
    /// </summary>
    public partial class TextDirectionSwitcher
    {
        /// <summary>A key that is not a modifier spoils the chord until every modifier is released.</summary>
        public void OnKeyDown(Key keyDown)
        {
            if (!IsModifierKey(keyDown))
            {
                HasPressedNonModifierKey = true;
            }
        }

        private TextDirectionChange CheckForTextDirectionChangeOnKeyUp(Key keyUp, ModifierKeys modifiers, Predicate<Key> isKeyDown)
        {
            if (modifiers == ModifierKeys.Control)
            {
                if (keyUp == Key.RightShift && !isKeyDown(Key.LeftShift))
                    return TextDirectionChange.RightToLeft;
                if (keyUp == Key.LeftShift && !isKeyDown(Key.RightShift))
                    return TextDirectionChange.LeftToRight;
            }

            return TextDirectionChange.ShouldNotChangeTextDirection;
        }

        private static bool IsModifierKey(Key key)
        {
            switch (key)
            {
                case Key.LeftCtrl:
                case Key.RightCtrl:
                case Key.LeftShift:
                case Key.RightShift:
                case Key.LeftAlt:
                case Key.RightAlt:
                case Key.LWin:
                case Key.RWin:
                case Key.System:
                    return true;
                default:
                    return false;
            }
        }
    }
}

/*
 * On each key release, unless a non-modifier key was pressed since the last reset, the switcher
 * asks CheckForTextDirectionChangeOnKeyUp whether a direction change is wanted. It then runs
 * RightToLeftCommand with true for right-to-left or false for left-to-right, but only when the
 * command can execute.
 */
using System;
using System.Windows.Input;
using WordApp.DocProperties;
using WordApp;

namespace WordApp
{
    public partial class TextDirectionSwitcher
    {
        private ICommand rightToLeftCommand;

        public WordDocumentViewModel WordDocumentViewModel { get; set; }

        public enum TextDirectionChange
        {
            RightToLeft,
            LeftToRight,
            ShouldNotChangeTextDirection
        }


        public ICommand RightToLeftCommand
        {
            // An explicitly assigned command wins; otherwise the current paragraph's command is
            // used, and the result is null when any link in the chain is missing.
            get => rightToLeftCommand ?? WordDocumentViewModel?.ActiveEditingViewModel?.CurrentParagraphProperties?.ApplyRightToLeftCommand;
            set => rightToLeftCommand = value;
        }

        internal bool HasPressedNonModifierKey { get; private set; }

        public void Reset()
        {
            HasPressedNonModifierKey = false;
        }

        public void OnKeyUp(Key keyUp, ModifierKeys modifiers, Predicate<Key> isKeyDown)
        {
            if (!HasPressedNonModifierKey)
            {
                TextDirectionChange change = CheckForTextDirectionChangeOnKeyUp(keyUp, modifiers, isKeyDown);

                if (change != TextDirectionChange.ShouldNotChangeTextDirection)
                {
                    if(RightToLeftCommand?.CanExecute(null) == true)
                        RightToLeftCommand.Execute(change == TextDirectionChange.RightToLeft);
                }
            }

            // Once every modifier is released the state is reset, so the next key combination is
            // judged afresh.
            if (modifiers == ModifierKeys.None)
            {
                Reset();
            }
        }
    }
}

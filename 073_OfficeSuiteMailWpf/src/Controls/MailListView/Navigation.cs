/*
 * Moves keyboard navigation in a MailListView to the next or previous item found by the list's
 * FindNextItemIndex or FindPrevItemIndex. The move itself goes through ItemsControl's non-public
 * NavigateToItem. The constructor looks up that method and the internal ItemNavigateArgs
 * constructor by reflection, once. Each call builds the args from the key event's device and the
 * current modifier keys, then invokes the method with the item and its index.
 */
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Mail.Wpf.Controls.MailListView
{
    internal class Navigation
    {
        private readonly System.Reflection.MethodInfo navigateToItemMethodInfo;
        private readonly System.Reflection.ConstructorInfo itemNavigateArgsConstructorInfo;

        private readonly MailListView listBox;

        public Navigation(MailListView listBox)
        {
            // The '+' separates a nested type from its outer type in a reflection type name.
            var internalType = typeof(ItemsControl).Assembly.GetType("System.Windows.Controls.ItemsControl+ItemNavigateArgs");

            // make sure to match params exactly
            this.navigateToItemMethodInfo = typeof(ItemsControl).GetMethod("NavigateToItem", BindingFlags.Instance | BindingFlags.NonPublic, null, new System.Type[] { typeof(object), typeof(int), internalType }, null);

            // This takes the first constructor found. CreateNavigateArgs assumes it accepts an
            // input device and modifier keys, in that order.
            this.itemNavigateArgsConstructorInfo = internalType.GetConstructors(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)[0];

            this.listBox = listBox;
        }

        public void NavigateToNext(KeyEventArgs e)
        {
            var navigateArgs = this.CreateNavigateArgs(e);

            var newIndex = this.FindItemIndex(next: true);

            InvokeNavigateToMethodInfo(newIndex, navigateArgs);
        }

        public void NavigateToPrev(KeyEventArgs e)
        {
            var navigateArgs = this.CreateNavigateArgs(e);

            var newIndex = this.FindItemIndex(next: false);

            InvokeNavigateToMethodInfo(newIndex, navigateArgs);
        }

        private object CreateNavigateArgs(System.Windows.Input.KeyEventArgs e)
        {
            // Modifiers are read from Keyboard when this runs, not from the event arguments.
            return this.itemNavigateArgsConstructorInfo.Invoke(new object[] { e.Device, Keyboard.Modifiers });
        }

        private void InvokeNavigateToMethodInfo(int newIndex, object navigateArgs)
        {
            // -1 means no target, so nothing is invoked.
            if (newIndex > -1)
            {
                this.navigateToItemMethodInfo.Invoke(this.listBox, new object[] { this.listBox.Items[newIndex], newIndex, navigateArgs });
            }
        }

        private int FindItemIndex(bool next)
        {
            var newIndex = -1;

            // Without a focused item, no target is searched for and the result stays -1.
            var focused = this.listBox.FocusedItemIndex;

            if (focused > -1)
            {
                object focusedItem = this.listBox.Items[focused];

                int foundIndex = next
                    ? this.listBox.FindNextItemIndex(focused)
                    : this.listBox.FindPrevItemIndex(focused);

                // The items are compared by reference. If the search lands on the same item object
                // as the focused one, focus does not move.
                if (this.listBox.Items[foundIndex] != focusedItem)
                {
                    newIndex = foundIndex;
                }
            }

            return newIndex;
        }
    }
}

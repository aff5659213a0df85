using System;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.Wpf.Controls;

/// <summary>
/// This is a bit of a hack, wrapping a mixture of stock WPF APIs and the private code to navigate to a new item
/// in a ListBox.
/// </summary>
internal class Navigation
{
    private readonly MethodInfo navigateToItemMethodInfo;
    private readonly ConstructorInfo itemNavigateArgsConstructorInfo;
    private readonly IOrganizerListView listBox;

    /// <summary>
    /// Looks up the non-public NavigateToItem(object, int, ItemNavigateArgs) and the
    /// ItemNavigateArgs constructor by name, so both depend on framework internals.
    /// </summary>
    public Navigation(IOrganizerListView listBox)
    {
        Type itemNavigateArgsType = typeof(ItemsControl).Assembly.GetType("System.Windows.Controls.ItemsControl+ItemNavigateArgs");

        // In .Net 4.5, ItemsControl now has an additional argument.
        navigateToItemMethodInfo = typeof(ItemsControl).GetMethod("NavigateToItem",
                BindingFlags.Instance | BindingFlags.NonPublic, null,
                new[] { typeof(object), typeof(int), itemNavigateArgsType }, null);
        // Takes the first constructor found; CreateNavigateArgs passes it the input device and the
        // current modifiers.
        itemNavigateArgsConstructorInfo = itemNavigateArgsType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)[0];
        this.listBox = listBox;
    }

    /// <summary>
    /// Navigate down the list
    /// </summary>
    public void NavigateToNext(KeyEventArgs e, bool includeParent = true)
    {
        object navigateArgs = CreateNavigateArgs(e);
        // Holding Alt lets navigation stop on group rows as well.
        bool includeGroups = Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);
        int newIndex = FindItemIndex(true, includeGroups, includeParent);
        InvokeNavigateToMethodInfo(newIndex, navigateArgs);
    }

    /// <summary>
    /// Navigate up the list
    /// </summary>
    public void NavigateToPrev(KeyEventArgs e, bool includeParent = true)
    {
        object navigateArgs = CreateNavigateArgs(e);
        bool includeGroups = Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);
        int newIndex = FindItemIndex(false, includeGroups, includeParent);
        InvokeNavigateToMethodInfo(newIndex, navigateArgs);
    }

    private object CreateNavigateArgs(KeyEventArgs e)
    {
        return itemNavigateArgsConstructorInfo.Invoke(new object[] { e.Device, Keyboard.Modifiers });
    }

    private void InvokeNavigateToMethodInfo(int newIndex, object navigateArgs)
    {
        // -1 means no move: either nothing is focused, or the step landed on the same item.
        if (newIndex > -1)
        {
            navigateToItemMethodInfo.Invoke(listBox, new[] { listBox.Items[newIndex], newIndex, navigateArgs });
        }
    }

    /// <summary>
    /// Returns -1 when no item has focus. Items are compared rather than indices, so a step that
    /// lands on the same object does not move.
    /// </summary>
    private int FindItemIndex(bool next, bool includeGroups, bool includeParent)
    {
        int newIndex = -1;
        int currentIndex = listBox.FocusedItemIndex;

        if (currentIndex > -1)
        {
            var item = listBox.Items[currentIndex];

            // Move to the next or previous item in the list
            int nextIndex = next ? listBox.FindNextItemIndex(currentIndex, includeGroups, includeParent) : listBox.FindPrevItemIndex(currentIndex, includeGroups, includeParent);

            // if the next item is different from the current one
            // (for example we went from the last item to the first.. you don't want do a pointless change)
            if (listBox.Items[nextIndex] != item)
            {
                newIndex = nextIndex;
            }
        }

        return newIndex;
    }
}

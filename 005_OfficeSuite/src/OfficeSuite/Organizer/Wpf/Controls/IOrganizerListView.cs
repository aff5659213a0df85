using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace OfficeSuite.Organizer.Wpf.Controls;

/// <summary>
/// An interface for a listview with custom functionality.
/// </summary>
internal interface IOrganizerListView
{
    /// <summary>
    /// Gets the items collection of the listview.
    /// </summary>
    ItemCollection Items { get; }

    /// <summary>
    /// Gets the index of the item which has focus.
    /// </summary>
    public int FocusedItemIndex { get; }

    /// <summary>
    /// Attempts to find the next item in the list, if there is any.
    /// </summary>
    /// <param name="currentIndex">The index from where to start the search; this item is not included in the search logic.</param>
    /// <param name="includeGroups">If set to <see langword="true"/>, it will return the items which are a group; otherwise they are skipped.</param>
    /// <param name="includeParent">If set to <see langword="true"/>, it will return items with children; otherwise they are skipped.</param>
    /// <returns>The index of the found item. If not found, it will return -1.</returns>
    int FindNextItemIndex(int currentIndex, bool includeGroups, bool includeParent);

    /// <summary>
    /// Attempts to find the previous item in the list, if there is any.
    /// </summary>
    /// <param name="currentIndex">The index from where to start the search; this item is not included in the search logic.</param>
    /// <param name="includeGroups">If set to <see langword="true"/>, it will return the items which are a group; otherwise they are skipped.</param>
    /// <param name="includeParent">If set to <see langword="true"/>, it will return items with children; otherwise they are skipped.</param>
    /// <returns>The index of the found item. If not found, it will return -1.</returns>
    int FindPrevItemIndex(int currentIndex, bool includeGroups, bool includeParent);

    /// <summary>
    /// Force the specified item to be selected and others to the unselected.
    /// </summary>
    /// <param name="item">The item that will be selected.</param>
    void MakeSingleSelection(ListBoxItem item);
}

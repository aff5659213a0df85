/*
 * Tracks selection over items of type T: the selected item, added or removed items, groups, and
 * whether one item is selected, with events for changes and for group-item selection requests.
 */
namespace OfficeSuite.Organizer.Wpf.Controls
{
    using System;
    using System.Collections.Generic;
    using OfficeSuite.Framework;

    public interface ISelectionInfo<T>
    {
        IEnumerable<T> Groups { get; }

        T SelectedItem { get; set; }

        void Add(T item);

        void Remove(T item);

        event EventHandler<EventArgs> SelectionChanged;

        event EventHandler<DataEventArgs<T>> SelectGroupItemsRequested;

        void NotifyForSelectionChanged();

        bool IsSingleSelection { get; }

        void ExpandSelectedGroups();

        void SelectGroupItems();
    }
}

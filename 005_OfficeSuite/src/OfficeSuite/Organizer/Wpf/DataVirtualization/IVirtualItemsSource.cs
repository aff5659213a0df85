/*
 * Disposable source behind a virtualized list. It loads data for given items, exposes an
 * ICollectionView and returns a group's children. It selects items and reports its count, raising
 * an event when the count changes.
 */
using OfficeSuite.Organizer.Core.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization;

public interface IVirtualItemsSource : IDisposable
{
    void LoadItemsData(IEnumerable<VirtualItem> items);
    ICollectionView CollectionView { get; }

    IEnumerable<VirtualItem> GetGroupChildren(VirtualItem item);

    void SelectFirstNonGroupItem();

    /// <summary>
    /// Takes a level and an item id and returns a VirtualItem.
    /// </summary>
    VirtualItem SetSelected(int level, ListItemId accountItem);

    int Count { get; }

    event EventHandler<EventArgs> CountChanged;
}

/*
 * Disposable source of list data. It loads arrays of sort keys from the database, loads data for
 * given virtual items and exposes the primary sort. It raises events as items are created, deleted
 * or updated.
 */
using OfficeSuite.Organizer.Core.Data;
using System;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization;

public interface IListDataManager : IDisposable
{
    event EventHandler<(int AccountId, IComparable[] NewSortKeys, IComparable[] OldSortKeys, object AdditionalKeyField)> ItemCreated;
    /// <summary>
    /// ItemDeleted's tuple leaves out the AdditionalKeyField that ItemCreated carries.
    /// </summary>
    event EventHandler<(int AccountId, IComparable[] NewSortKeys, IComparable[] OldSortKeys)> ItemDeleted;
    event EventHandler<VirtualItemUpdated> ItemUpdated;
    event EventHandler<VirtualItemDataUpdated> ItemDataUpdated;
    Sort PrimarySort { get; }

    System.Collections.Generic.List<IComparable[]> LoadFromDatabase();

    void LoadData(System.Collections.Generic.IEnumerable<VirtualItem> items);
}

using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using QuareFen;

namespace OfficeSuite.Organizer.Data;

/// <summary>
/// Set of items that remembers removed items until ClearRemovedItems, so a save can delete them.
/// Equal items are kept once.
/// </summary>
public class DataItemCollection<T> : IDataCollection<T> where T : class, IDataItem
{
    private List<T>? removedItems;
    private HashSet<T> items;

    /// <summary>
    /// Created on first access, so just reading this property allocates the list.
    /// </summary>
    public List<T> RemovedItems
    {
        get
        {
            removedItems ??= new List<T>();
            return removedItems;
        }
    }

    // 1.Data collections are always materialized, IDataCollection has been created in order to share a common interface with ObjectGraph collections
    public bool IsMaterialized => true;

    public void ClearRemovedItems()
    {
        removedItems = null;
    }

    public bool HasRemovedItems
    {
        get { return removedItems?.Count > 0; }
    }

    public DataItemCollection()
    {
        items = new HashSet<T>();
    }

    /// <summary>
    /// Goes through Add, so duplicates in the input collapse into one entry.
    /// </summary>
    public DataItemCollection(IReadOnlyList<T> items) : this()
    {
        Guard.ArgumentIsNotNull(items);

        for (int i = 0; i < items.Count; i++)
        {
            Add(items[i]);    
        }
    }

    /// <summary>
    /// Copies only the current items; removals recorded in the source are not carried over.
    /// </summary>
    public DataItemCollection(DataItemCollection<T> collection)
    {
        items = new HashSet<T>(collection);
    }

    public int Count
    {
        get { return items.Count; }
    }

    public bool IsReadOnly
    {
        get { return false; }
    }

    private bool AddInternal(T item)
    {
        // re-add, undo the removal
        if (RemovedItems.Contains(item))
        {
            RemovedItems.Remove(item);
        }

        return items.Add(item);
    }

    public void Add(T item)
    {
        AddInternal(item);
    }

    void ICollection<T>.Add(T item)
    {
        // the generic ICollection<T>.Add could be called by:
        // - EF Core
        // - WPF Datagrid

        bool added = AddInternal(item);
        // A duplicate with Id 0 is allowed, since unsaved equal items may be added more than once;
        // a duplicate with an Id throws.
        if (!added)
        {
            // the object is already present in the collection

            if (item.Id != 0)
            {
                // item has a value set for it's 'Id' primary key
                //
                // NOTE: In EF Core, a newly added item will have it's Id set to 0, but may still require being added
                // Examples: repository.CreateMany() + multiple tags may result in multiple calls to Tags.Add() with equal, but not yet saved, tags

                throw new InvalidOperationException("Cannot insert an item with Id != 0");
            }
        }
    }

    public void AddMany(IEnumerable<T> items)
    {
        foreach (T item in items)
        {
            Add(item);
        }
    }

    /// <summary>
    /// Clearing also forgets pending removals, so items cleared this way are never reported as
    /// removed.
    /// </summary>
    public void Clear()
    {
        removedItems = null;
        items.Clear();
    }

    public bool Contains(T item)
    {
        return items.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        foreach (var item in items)
        {
            array[arrayIndex++] = item;
        }
    }

    public IEnumerator<T> GetEnumerator()
    {
        return items.GetEnumerator();
    }

    /// <summary>
    /// Only items in the set are recorded as removed; removing an absent item does nothing and
    /// returns false.
    /// </summary>
    public bool Remove(T item)
    {
        bool retValue = false;

        if (items.Contains(item))
        {
            retValue = true;
            RemovedItems.Add(item);
            items.Remove(item);
        }

        return retValue;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Splits the items by Id: 0 as added, anything else as updated, with pending removals as
    /// removed.
    /// </summary>
    public CollectionState<T> GetCollectionState()
    {
        List<T> added = new List<T>();
        List<T> updated = new List<T>();

        foreach (T item in items)
        {
            // NOTE: entity Id can be set, even before it's inserted to DB, so it's the Context's responsibility to determine the difference between Added/Updated
            if (item.Id == 0)
            {
                added.Add(item);
            }
            else
            {
                updated.Add(item);
            }
        }

        return new CollectionState<T>(added, updated, HasRemovedItems ? RemovedItems : Enumerable.Empty<T>());
    }
}

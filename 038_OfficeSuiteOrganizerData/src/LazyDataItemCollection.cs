/*
 * Wraps a DataItemCollection that a Lazy creates on first use. Count, Add, Remove, Contains,
 * CopyTo, Clear and enumeration read the Lazy's value, which creates the collection when needed.
 * The removed-item members and GetCollectionState throw InvalidOperationException until the
 * collection has been created.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Data;

public class LazyDataItemCollection<T> : IDataCollection<T> where T : class, IDataItem
{
    private readonly Lazy<DataItemCollection<T>> factory;
    
    private DataItemCollection<T> Collection => factory.Value;
    public bool IsMaterialized => factory.IsValueCreated;

    public LazyDataItemCollection(Lazy<DataItemCollection<T>> factory)
    {
        this.factory = factory;
    }

    /// <summary>
    /// This checks IsValueCreated and never reads Value, so the check itself never creates the
    /// collection.
    /// </summary>
    private void EnsureCollectionMaterialized()
    {
        if (!IsMaterialized)
        {
            throw new InvalidOperationException("Collection is not materialized!");
        }
    }    
    
    public void ClearRemovedItems()
    {
        EnsureCollectionMaterialized();
        Collection.ClearRemovedItems();
    }    
    
    public List<T> RemovedItems
    {
        get
        {
            EnsureCollectionMaterialized();
            return Collection.RemovedItems;
        }
    }    
    
    public bool HasRemovedItems
    {
        get
        {
            EnsureCollectionMaterialized();
            return Collection.HasRemovedItems;
        }
    }

    /// <summary>
    /// Reading Count alone is enough to create the collection, which then unlocks the guarded
    /// members below.
    /// </summary>
    public int Count => Collection.Count;

    public bool IsReadOnly => Collection.IsReadOnly;

    public void Add(T item)
    {
        Collection.Add(item);
    }

    public void Clear()
    {
        Collection.Clear();
    }

    public bool Contains(T item)
    {
        return Collection.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        Collection.CopyTo(array, arrayIndex);
    }

    public IEnumerator<T> GetEnumerator()
    {
        return Collection.GetEnumerator();
    }

    public bool Remove(T item)
    {
        return Collection.Remove(item);
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// The guard means a collection that was never created is never created here just to report its
    /// state.
    /// </summary>
    public CollectionState<T> GetCollectionState()
    {
        EnsureCollectionMaterialized();
        return Collection.GetCollectionState();
    }
}

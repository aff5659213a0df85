/*
 * A repository base that raises events carrying the ids of the items its hooks receive.
 * OnAddedItemsCommitted and OnAddedItemIdsAsAttached raise AddedItemIds. OnModifedItemsCommitted
 * raises ModifiedItemIds with the per-id column values and the ids grouped by column. Removal
 * raises RemovingItemIds in OnRemovingItemsInTransaction and RemovedItemIds in
 * OnRemovedItemsCommitted. Each event delegate is read once with Volatile.Read into a temporary,
 * so the null check and the call use the same handler list even if subscribers change on another
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace OfficeSuite.Organizer.Data;

public abstract class ObservableDataRepository<T, TColumn> : DataRepository<T, TColumn>,
    IObservableDataRepository<T, TColumn> where T : DataItem where TColumn : Enum
{
    public event EventHandler<DataItemsChangedEventArgs<TColumn>> ModifiedItemIds;

    public event EventHandler<DataItemIdsEventArgs> AddedItemIds;

    public event EventHandler<DataItemIdsEventArgs> RemovingItemIds;

    /// <summary>
    /// Only this event is virtual, so a derived class can override how its handlers are added and
    /// removed.
    /// </summary>
    public virtual event EventHandler<DataItemIdsEventArgs> RemovedItemIds;
    public ObservableDataRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.None) : base(dataContext, options)
    {
    }

    public ObservableDataRepository(DataContext dataContext, SharedCache sharedCache, DataRepositoryOptions options = DataRepositoryOptions.None) : base(dataContext, sharedCache, options)
    {
    }

    protected override void OnAddedItemsCommitted(IReadOnlyList<T> items)
    {
        // Ids are read from the items at the moment this hook runs.
        IReadOnlyList<ulong> ids = SelectIds(items);
        Volatile.Read(ref AddedItemIds)?.Invoke(this, new DataItemIdsEventArgs(ids));
    }

    protected override void OnModifyingItemsInTransaction(Dictionary<ulong, List<ColumnValue<TColumn>>> values, Dictionary<TColumn, NullableDictionary<object, List<ulong>>> groupValuesByColumn, Dictionary<TColumn, List<ulong>> groupIdsByColumn, out object context)
    {
        // No state is carried from here to the committed hook; its context is always null.
        context = null;
    }

    protected override void OnModifedItemsCommitted(Dictionary<ulong, List<ColumnValue<TColumn>>> values, Dictionary<TColumn, NullableDictionary<object, List<ulong>>> groupValuesByColumn, Dictionary<TColumn, List<ulong>> groupIdsByColumn, object context)
    {
        // The column-value groups in groupValuesByColumn are not passed into the event arguments.
        Volatile.Read(ref ModifiedItemIds)?.Invoke(this,
            new DataItemsChangedEventArgs<TColumn>(values, groupIdsByColumn));
    }

    protected override void OnRemovingItemsInTransaction(IReadOnlyList<T> items, out IReadOnlyList<ulong> ids, out object context)
    {
        context = null;
        // The ids go out through the out parameter and are also raised in RemovingItemIds.
        ids = SelectIds(items);
        
        Volatile.Read(ref RemovingItemIds)?.Invoke(this, new DataItemIdsEventArgs(ids));
    }

    protected override void OnRemovedItemsCommitted(IReadOnlyList<ulong> ids, object context)
    {
        Volatile.Read(ref RemovedItemIds)?.Invoke(this, new DataItemIdsEventArgs(ids));
    }

    internal override void OnAddedItemIdsAsAttached(IReadOnlyList<ulong> ids)
    {
        // A null or empty list raises nothing here, while OnAddedItemsCommitted raises the event
        // even for an empty list.
        if (ids is { Count: > 0 })
        {
            Volatile.Read(ref AddedItemIds)?.Invoke(this, new DataItemIdsEventArgs(ids));
        }
    }

    /// <summary>
    /// Builds a new list with the ids in the same order as the items.
    /// </summary>
    protected IReadOnlyList<ulong> SelectIds(IReadOnlyList<T> items)
    {
        List<ulong> ids = [];
        for (int i = 0; i < items.Count; i++) ids.Add(items[i].Id);

        return ids;
    }
}

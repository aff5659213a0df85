/*
 * Adds the modified items themselves to the id and column lookups, plus a map from item id to
 * item.
 */
using System.Linq;
using System.Collections.Generic;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Organizer.Core.Interfaces;

public class ItemModifications<T, TColumn>(
    IReadOnlyList<T> items,
    Dictionary<ulong, List<ColumnValue<TColumn>>> groupValuesById,
    Dictionary<TColumn, List<ulong>> groupIdsByColumn)
    : ItemIdsModifications<TColumn>(groupValuesById, groupIdsByColumn), IItemModifications<T, TColumn> where T : IDataItem
{
    public IReadOnlyList<T> Items { get; } = items;

    public IReadOnlyDictionary<ulong, T> ItemsMap
    {
        get
        {
            lock (this)
            {
                // The map is rebuilt on every read, under a lock on this instance. Duplicate item
                // ids make ToDictionary throw.
                itemsMap = Items.ToDictionary(item => item.Id);
            }
            return itemsMap;
        }
    }

    private Dictionary<ulong, T>? itemsMap;
}

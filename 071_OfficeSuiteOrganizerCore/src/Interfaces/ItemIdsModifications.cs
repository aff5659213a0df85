/*
 * Lookups over precomputed modification groups: the changed values for each item id, and the
 * changed item ids for each column. Missing keys give empty results, not null.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Organizer.Core.Interfaces;

public class ItemIdsModifications<TColumn>(
    Dictionary<ulong, List<ColumnValue<TColumn>>> groupValuesById,
    Dictionary<TColumn, List<ulong>> groupIdsByColumn) : EventArgs, IItemIdsModifications<TColumn>
{
    /// <summary>
    /// One shared empty list is returned for every unknown id instead of a new one each time.
    /// </summary>
    private static readonly List<ColumnValue<TColumn>> EmptyColumnValuesList = [];

    public IEnumerable<ulong> GetModifiedIds(TColumn column)
    {
        groupIdsByColumn.TryGetValue(column, out var ids);
        return ids ?? Enumerable.Empty<ulong>();
    }

    public IReadOnlyList<ColumnValue<TColumn>> GetModifiedValues(ulong id)
    {
        groupValuesById.TryGetValue(id, out var values);
        return values ?? EmptyColumnValuesList;
    }

    /// <summary>
    /// Ids come from the per-id map, so an id that appears only in the per-column map is not listed
    /// here.
    /// </summary>
    public IEnumerable<ulong> AllModifiedIds => groupValuesById.Keys;

    public bool AnyHasColumn(TColumn column) => GetModifiedIds(column).Any();
}

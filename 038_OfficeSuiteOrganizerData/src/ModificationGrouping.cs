using System.Collections.Generic;

namespace OfficeSuite.Organizer.Data;

/// <summary>
/// Collects the changed columns of items that are about to be updated, grouped by item, by column
/// and value, and by column.
/// </summary>
public class ModificationGrouping<TColumn>
{
    public Dictionary<ulong, List<ColumnValue<TColumn>>> GroupValuesById { get; } = new();

    public Dictionary<TColumn, NullableDictionary<object, List<ulong>>> GroupValuesByColumn { get; } = new();

    public Dictionary<TColumn, List<ulong>> GroupIdsByColumn { get; } = new();

    public void Add(ulong id, TColumn column, object value)
    {
        if (!GroupValuesById.TryGetValue(id, out var values))
        {
            GroupValuesById[id] = values = new List<ColumnValue<TColumn>>();
        }
        values.Add(new ColumnValue<TColumn>(column, value));

        if (!GroupValuesByColumn.TryGetValue(column, out var idsByValue))
        {
            GroupValuesByColumn[column] = idsByValue = new NullableDictionary<object, List<ulong>>();
        }
        if (!idsByValue.TryGetValue(value, out var idsWithValue))
        {
            idsByValue.Add(value, idsWithValue = new List<ulong>());
        }
        idsWithValue.Add(id);

        if (!GroupIdsByColumn.TryGetValue(column, out var ids))
        {
            GroupIdsByColumn[column] = ids = new List<ulong>();
        }
        ids.Add(id);
    }
}

/*
 * Reports which item ids changed and which column values changed for each, with a variant that
 * also exposes the modified items as a list and as a map keyed by id.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    public interface IItemIdsModifications<TColumn>
    {
        IEnumerable<ulong> GetModifiedIds(TColumn column);

        IReadOnlyList<OfficeSuite.Organizer.Data.ColumnValue<TColumn>> GetModifiedValues(ulong id);

        IEnumerable<ulong> AllModifiedIds { get; }

        bool AnyHasColumn(TColumn column);
    }

    public interface IItemModifications<T, TColumn> : IItemIdsModifications<TColumn>
        where T : Organizer.Data.IDataItem
    {
        IReadOnlyList<T> Items { get; }

        IReadOnlyDictionary<ulong, T> ItemsMap { get; }
    }
}

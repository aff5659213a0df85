/*
 * Query contract for group summary data that does not build on the generic data repository.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;

namespace OfficeSuite.Contacts.Storage.RepositoryInterfaces;

public interface IGroupMinDataRepository
{
    /// <summary>
    /// Looks up minimal group data for the given unique item ids, keyed by list item id.
    /// </summary>
    Dictionary<ListItemId, GroupMinData> GetGroupMinData(IEnumerable<ulong> uniqueItemIds);
    /// <summary>
    /// Returns one row of comparable values per group, ordered by the sort properties; where is an
    /// optional filter.
    /// </summary>
    List<IComparable[]> GetGroups(SortProperty[] sortProperties, string? where);
}

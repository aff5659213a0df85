using GalreRex.Contacts.Storage.Entities;
using GalreRex.Organizer.Core;
using GalreRex.Organizer.Core.Data;

namespace GalreRex.Contacts.Storage.RepositoryInterfaces;

public interface IGroupMinDataRepository
{
    Dictionary<ListItemId, GroupMinData> GetGroupMinData(IEnumerable<ulong> uniqueItemIds);
    /// <summary>
    /// Each row holds one comparable value per requested sort property, in the order given.
    /// </summary>
    List<IComparable[]> GetGroups(SortProperty[] sortProperties, string? where);
}

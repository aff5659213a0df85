/*
 * Group store with lookups by id, name or search text, insert, update and delete of groups,
 * membership updates through GroupContact, and sorted or id-keyed listings.
 */
using System.Collections.Generic;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;

namespace OfficeSuite.Contacts.Core.Interfaces;

public interface IGroupsDataService
{
    Group GetById(ulong groupId);

    Group GetGroupById(ulong groupId);

    IReadOnlyCollection<Group> GetAll();

    IReadOnlyCollection<Group> GetByName(string groupName);

    void Insert(Group group);

    /// <summary>
    /// The group is passed by ref, so an implementation can hand a replaced Group instance back to
    /// the caller through the same variable.
    /// </summary>
    void Update(ref Group group);

    void Delete(ulong groupId);

    void Delete(IReadOnlyList<ulong> groupIds);

    void Update(GroupContact groupContact);

    IReadOnlyCollection<Group> Search(string searchText);

    IReadOnlyCollection<GroupContact> GetContactsByGroupId(ulong groupId);

    List<System.IComparable[]> GetGroups(SortProperty[] sortProperties, string where);

    Dictionary<ListItemId, GroupMinData> GetGroupsData(IEnumerable<ulong> uniqueItemIds);
}

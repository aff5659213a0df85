/*
 * Reads and writes contact groups and their memberships through the account's database context,
 * and reports each group create, update and delete to an observer as a GroupEventArgs. Each event
 * carries a summary of the group holding this service's account. Multi-step writes run inside a
 * transaction. Events are sent only after the write, and for Update and Delete only after the
 * commit. Update merges the incoming membership list into the stored group entry by entry,
 * matching on Id, before saving it.
 */
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Contacts.Core.Services;

internal class GroupsDataService : IGroupsDataService
{
    readonly IContactsAccountDbContext dbContext;
    /// <summary>
    /// Told of every group create, update and delete made here; membership edits through
    /// Update(GroupContact) raise no event.
    /// </summary>
    readonly IObserver<GroupEventArgs> groupsObserver;
    readonly Account account;

    public GroupsDataService(
        IContactsAccountDbContext contactsAccountDbContext,
        IObserver<GroupEventArgs> groupsObserver,
        Account account)
    {
        dbContext = contactsAccountDbContext;
        this.groupsObserver = groupsObserver;
        this.account = account;
    }

    /// <summary>
    /// Returns what Groups.Find gives for an unknown id; no check is made here.
    /// </summary>
    public Group GetById(ulong groupId)
    {
        return dbContext.Groups.Find(groupId);
    }

    /// <summary>
    /// Does the same lookup as GetById.
    /// </summary>
    public Group GetGroupById(ulong groupId)
    {
        return dbContext.Groups.Find(groupId);
    }

    public IReadOnlyCollection<Group> GetAll()
    {
        return dbContext.Groups.AsEnumerable().ToList();
    }

    public void Insert(Group group)
    {
        if (group == null)
        {
            throw new ArgumentNullException(nameof(group));
        }

        // The event is built after the insert and reads group.Id, so the event's Id is the group's
        // Id after the insert returns.
        dbContext.Groups.Insert(new[] { group });

        groupsObserver.OnNext(new GroupEventArgs
        {
            Type = DatasetArgsType.Created,
            Group = new()
            {
                Id = group.Id,
                Account = account,
                DisplayName = group.Name,
                FolderId = group.FolderId,
                ContactsCount = (ulong)group.GroupContacts.Count
            }
        });
    }

    public void Update(ref Group updatedGroup)
    {
        if (updatedGroup == null)
        {
            throw new ArgumentNullException(nameof(updatedGroup));
        }

        // Despite its name, this is set to true only when the stored group is found, and it gates
        // the Updated event below.
        var missing = false;
        Group originalGroup;
        Group originalAlteredGroup = null;
        int alteratedNumberOfItems = 0;

        using (var transaction = dbContext.BeginTransaction())
        {
            originalGroup = dbContext.Groups.Find(updatedGroup.Id);

            if (originalGroup != null)
            {
                // Read before the membership merge and CopyTo run; together with the count on the
                // next line it describes the group's earlier state in OriginalGroup.
                originalAlteredGroup = dbContext.Groups.Find(updatedGroup.Id);
                missing = true;

                // The member count comes from the GroupContacts table before the merge, so it is
                // the stored count and not the length of the incoming list.
                alteratedNumberOfItems = dbContext.GroupContacts.Find(GroupContactColumn.GroupId, updatedGroup.Id).Count;

                // Memberships are merged first, and then the group's own fields are copied over,
                // all within the same transaction.
                this.UpdateGroupContacts(originalGroup.Id,originalGroup ,updatedGroup);

                updatedGroup.CopyTo(originalGroup);

                dbContext.Groups.Update(new[] { originalGroup });

                transaction.Commit();

                // The caller's reference is replaced by the stored entity. After a successful
                // update, the caller holds the merged group with its full membership list.
                updatedGroup = originalGroup;
            }
        }

        // An Id with no stored group commits nothing and raises no event, and the method returns
        // quietly.
        if (missing)
        {
            groupsObserver.OnNext(new GroupEventArgs
            {
                Type = DatasetArgsType.Updated,
                Group = new()
                {
                    Id = originalGroup.Id,
                    Account = account,
                    DisplayName = originalGroup.Name,
                    FolderId = originalGroup.FolderId,
                    ContactsCount = (ulong)updatedGroup.GroupContacts.Count
                },
                OriginalGroup = new()
                {
                    Id = originalAlteredGroup.Id,
                    Account = account,
                    DisplayName = originalAlteredGroup.Name,
                    FolderId = originalAlteredGroup.FolderId,
                    ContactsCount = (ulong)alteratedNumberOfItems
                }
            });
        }
    }

    public void Delete(ulong groupId)
    {
        this.Delete(new[] { groupId });
    }

    public void Delete(IReadOnlyList<ulong> groupIds)
    {
        // A null or empty list returns before a transaction is opened, so no event is raised.
        if (groupIds == null || !groupIds.Any())
        {
            return;
        }

        IReadOnlyList<Group> groups;

        using (var transaction = dbContext.BeginTransaction())
        {
            groups = dbContext.Groups.Find(groupIds);

            dbContext.Groups.Delete(groups);

            transaction.Commit();
        }

        // Events are sent only after the commit. If the delete throws, the exception propagates
        // and observers hear nothing.
        foreach (Group group in groups)
        {
            // Only memberships with a ContactId count toward the reported size, so entries without
            // one are left out of ContactsCount.
            int visibleContacts = group.GroupContacts.Where(c => c.ContactId.HasValue).Count();
            groupsObserver.OnNext(new GroupEventArgs
            {
                Type = DatasetArgsType.Deleted,
                Group = new()
                {
                    Account = account,
                    Id = group.Id,
                    FolderId = group.FolderId,
                    DisplayName = group.Name,
                    ContactsCount = (ulong)visibleContacts
                }
            });
        }
    }

    public void Update(GroupContact groupContact)
    {
        if (groupContact == null)
        {
            throw new ArgumentNullException(nameof(groupContact));
        }

        var entry = dbContext.GroupContacts.Find(groupContact.Id);

        // An unknown membership Id is ignored: nothing is written and no exception is thrown.
        if (entry != null)
        {
            groupContact.CopyTo(entry);

            dbContext.GroupContacts.Update(new[] { entry });
        }
    }

    public IReadOnlyCollection<Group> Search(string searchText)
    {
        return dbContext.Groups.FindGroupsByNameStartingWith(searchText);
    }

    public IReadOnlyCollection<Group> GetByName(string groupName)
    {
        return dbContext.Groups.FindGroupsByName(groupName);
    }

    public IReadOnlyCollection<GroupContact> GetContactsByGroupId(ulong groupId)
    {
        return dbContext.GroupContacts.Find(GroupContactColumn.GroupId, groupId);
    }

    private void UpdateGroupContacts(ulong groupId, Group originalGroup, Group updatedGroup)
    {
        // Entries are matched by Id alone. For example, an original with Ids {1,2} and an update
        // with {2,3} gives added {3}, removed {1} and modified {2}, and the stored group ends with
        // {2,3}.
        var addedContacts = updatedGroup
            .GroupContacts
            .Where(x => !originalGroup.GroupContacts.Any(y => x.Id == y.Id))
            .ToList();

        var removedContacts = originalGroup
            .GroupContacts
            .Where(x => !updatedGroup.GroupContacts.Any(y => x.Id == y.Id))
            .ToList();

        // Built before the loops below change either list, so each entry with an Id already in the
        // original is still here.
        var modifiedContacts = updatedGroup
            .GroupContacts
            .Except(addedContacts)
            .ToList();

        foreach (var addedContact in addedContacts)
        {
            // Each new entry is moved from the incoming group's list to the stored group's list,
            // not copied.
            updatedGroup.GroupContacts.Remove(addedContact);
            originalGroup.GroupContacts.Add(addedContact);
        }

        foreach (var removedContact in removedContacts)
        {
            originalGroup.GroupContacts.Remove(removedContact);
        }

        foreach (var updatedEntry in modifiedContacts)
        {
            // Single expects exactly one stored entry with this Id. The stored entry keeps its
            // identity and takes the incoming values through CopyTo.
            var originalEntry = originalGroup.GroupContacts.Single(g => g.Id == updatedEntry.Id);

            updatedEntry.CopyTo(originalEntry);
        }
    }

    public List<IComparable[]> GetGroups(SortProperty[] sortProperties, string where)
    {
        return dbContext.GroupMinData.GetGroups(sortProperties, where);
    }

    public Dictionary<ListItemId, GroupMinData> GetGroupsData(IEnumerable<ulong> uniqueItemIds)
    {
        return dbContext.GroupMinData.GetGroupMinData(uniqueItemIds);
    }
}

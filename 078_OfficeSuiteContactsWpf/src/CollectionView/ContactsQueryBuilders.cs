using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Interfaces;

namespace OfficeSuite.Contacts.Wpf.CollectionView
{
    /// <summary>
    /// The WHERE text of the contacts list's query (the contact table as c).
    /// </summary>
    public interface IContactsQueryBuilder : IQueryBuilder
    {
    }

    /// <summary>
    /// The WHERE text of the groups list's query (the group table as g).
    /// </summary>
    public interface IGroupsQueryBuilder : IQueryBuilder
    {
    }

    /// <summary>
    /// WHERE fragments that mirror the in-memory tests of ContactsQueryExpressionBuilder and
    /// GroupsQueryExpressionBuilder: item ids of their own type (0 contacts, 1 groups), folders, and
    /// for contacts the sync flag 4 that hides them.
    /// </summary>
    internal abstract class ContactsListQueryBuilder : BaseQueryBuilder
    {
        private readonly string alias;
        private readonly int listItemIdType;

        protected ContactsListQueryBuilder(string alias, int listItemIdType)
        {
            this.alias = alias;
            this.listItemIdType = listItemIdType;
        }

        protected override string BuildWhereForItemIds(IEnumerable<ListItemId> itemIds) => IdIn(itemIds);

        protected override string BuildWhereForSearchItemIds(IEnumerable<ListItemId> searchItemIds) => IdIn(searchItemIds);

        protected override string BuildWhereForFolderIds(IEnumerable<ulong> folderIds) =>
            $"{alias}.FolderId IN (" + string.Join(",", folderIds) + ")";

        protected override string BuildWhereForIsUnread() => string.Empty;

        protected override string BuildWhereForIsFlagged() => string.Empty;

        private string IdIn(IEnumerable<ListItemId> ids) =>
            $"{alias}.Id IN (" + string.Join(",", ids.Where(x => x.Type == listItemIdType).Select(x => x.Id)) + ")";
    }

    internal class ContactsQueryBuilder : ContactsListQueryBuilder, IContactsQueryBuilder
    {
        public ContactsQueryBuilder() : base("c", (int)OfficeSuite.Contacts.Core.Enums.ContactListItemIdType.Contact)
        {
        }

        protected override string BuildWhereForIsNotDeleted() => "(c.SyncFlag & 4) = 0";
    }

    internal class GroupsQueryBuilder : ContactsListQueryBuilder, IGroupsQueryBuilder
    {
        public GroupsQueryBuilder() : base("g", (int)OfficeSuite.Contacts.Core.Enums.ContactListItemIdType.Group)
        {
        }

        protected override string BuildWhereForIsNotDeleted() => string.Empty;
    }
}

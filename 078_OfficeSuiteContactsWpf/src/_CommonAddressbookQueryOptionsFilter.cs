/*
 * Query filters for contact and group list items. The base class checks an item's id against the
 * options' id lists for its list item type, and its folder id against a given set. Its deleted,
 * unread and flagged checks let every item through. Contacts override the deleted check using
 * SyncFlag, while groups keep every base check.
 */
using System.Linq;
using OfficeSuite.Contacts.Core.Enums;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Contacts.Wpf
{
    internal class BaseContactsQueryOptionsFilter<TContactAccountItem> : BaseQueryOptionsFilter<TContactAccountItem>
        where TContactAccountItem : ContactAccountItem
    {
        /// <summary>
        /// Selects which id lists GetItemIds and GetSearchItemIds return; the subclasses pass the
        /// Contact or Group list item type.
        /// </summary>
        private readonly int listItemIdType;

        public BaseContactsQueryOptionsFilter(int listItemIdType)
        {
            this.listItemIdType = listItemIdType;
        }

        protected override bool ItemIdsFilter(TContactAccountItem entity, QueryOptions options)
        {
            return options.GetItemIds(this.listItemIdType).Contains(entity.Id);
        }

        protected override bool SearchItemIdsFilter(TContactAccountItem entity, QueryOptions options)
        {
            return options.GetSearchItemIds(this.listItemIdType).Contains(entity.Id);
        }

        protected override bool FolderIdsFilter(TContactAccountItem entity, System.Collections.Generic.HashSet<ulong> folderIds)
        {
            return folderIds.Contains(entity.FolderId);
        }

        /// <summary>
        /// These items carry no deleted, unread or flagged state here, so these three checks return
        /// true for every item.
        /// </summary>
        protected override bool IsNotDeletedFilter(TContactAccountItem entity)
        {
            return true;
        }

        protected override bool IsUnreadFilter(TContactAccountItem entity)
        {
            return true;
        }

        protected override bool IsFlaggedFilter(TContactAccountItem entity)
        {
            return true;
        }
    }

    internal class ContactsQueryOptionsFilter : BaseContactsQueryOptionsFilter<ContactMinData>
    {
        public ContactsQueryOptionsFilter()
            : base((int)ContactListItemIdType.Contact)
        {
        }

        /// <summary>
        /// A contact whose SyncFlag includes Removed counts as deleted and is filtered out.
        /// </summary>
        protected override bool IsNotDeletedFilter(ContactMinData entity)
        {
            // A SyncFlag of Removed combined with any other flag still makes HasFlag true, so that
            // contact is excluded.
            return !entity.SyncFlag.HasFlag(SyncFlag.Removed);
        }
    }

    /// <summary>
    /// Groups keep the base deleted check, so no group is filtered out as deleted.
    /// </summary>
    internal class GroupsQueryOptionsFilter : BaseContactsQueryOptionsFilter<GroupMinData>
    {
        public GroupsQueryOptionsFilter()
            : base((int)ContactListItemIdType.Group)
        {
        }
    }
}

/*
 * Uses the base filters unchanged for groups, matching item ids only when their type is the group
 * list-item type.
 */
using System.Linq.Expressions;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Contacts.Wpf
{
    internal class GroupsQueryExpressionBuilder : QueryExpressionBuilder<GroupMinData>
    {
        public GroupsQueryExpressionBuilder() : base((int)OfficeSuite.Contacts.Core.Enums.ContactListItemIdType.Group)
        {
        }
    }
}

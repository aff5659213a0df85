/*
 * Builds filter predicates for contacts: the base filters match only ids of the contact list-item
 * type, and one more predicate drops deleted records.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Contacts.Wpf
{
    internal class ContactsQueryExpressionBuilder : QueryExpressionBuilder<ContactMinData>
    {
        public ContactsQueryExpressionBuilder() : base((int)OfficeSuite.Contacts.Core.Enums.ContactListItemIdType.Contact)
        {
        }

        protected override List<Expression<System.Func<ContactMinData, bool>>> BuildFilterExpressionsInternal(QueryOptions options, bool includeFilterColumns)
        {
            var expressions = base.BuildFilterExpressionsInternal(options, includeFilterColumns);
            // A record fails here whenever the Deleted bit is set in SyncFlag, whatever other bits
            // are set.
            expressions.Add(m => m.SyncFlag.HasFlag(SyncFlag.Deleted) == false);
            return expressions;
        }
    }
}

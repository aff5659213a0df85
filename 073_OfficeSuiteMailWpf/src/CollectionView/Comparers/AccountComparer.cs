/*
 * Orders mail summaries by account id. Items whose Account is null come before items with an
 * account, and two null-account items tie. The result is ascending; BaseComparer flips it for
 * descending order.
 */
using System;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Mail.Wpf.CollectionView.Comparers
{
    internal class AccountComparer : BaseComparer<MailMessageSummaryLight>
    {
        public AccountComparer(SortDirection sortDirection) : base(sortDirection)
        {
        }

        protected override int CompareInternal(MailMessageSummaryLight x, MailMessageSummaryLight y)
        {
            // When both accounts exist, the ids decide. For example, ids 3 and 5 give a negative
            // result, so id 3 sorts first when ascending.
            if (x.Account != null & y.Account != null)
            {
                return x.Account.Id.CompareTo(y.Account.Id);
            }
            else if (x.Account == null && y.Account != null)
            {
                return -1;
            }
            else if (x.Account != null && y.Account == null)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }
}

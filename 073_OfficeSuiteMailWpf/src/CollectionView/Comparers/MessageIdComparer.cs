/*
 * Orders mail summaries by their Id. It inherits the base class's direction flip and its rule that
 * groups come first on ties.
 */
using System;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Mail.Wpf.CollectionView.Comparers
{
    internal sealed class MessageIdComparer : BaseComparer<MailMessageSummaryLight>
    {
        public MessageIdComparer(SortDirection sortDirection) : base(sortDirection)
        {
        }

        protected override int CompareInternal(MailMessageSummaryLight x, MailMessageSummaryLight y)
        {
            return x.Id.CompareTo(y.Id);
        }
    }
}

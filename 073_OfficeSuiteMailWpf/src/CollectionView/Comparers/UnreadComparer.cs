/*
 * Orders mail summaries by the Seen flag in CombinedFlags. In the raw comparison, unseen messages
 * (false) come before seen ones (true). The constructor hands its SortDirection to BaseComparer.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Mail.Wpf.CollectionView.Comparers
{
    internal sealed class UnreadComparer : BaseComparer<MailMessageSummaryLight>
    {
        public UnreadComparer(SortDirection sortDirection)
            : base(sortDirection)
        {
        }

        protected override int CompareInternal(MailMessageSummaryLight x, MailMessageSummaryLight y)
        {
            return x.CombinedFlags.HasFlag(MailMessageFlags.Seen).CompareTo(y.CombinedFlags.HasFlag(MailMessageFlags.Seen));
        }
    }
}

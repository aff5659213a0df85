/*
 * Orders mail summaries by whether their CombinedFlags include Draft: non-drafts compare below
 * drafts because bool.CompareTo puts false before true, and the constructor hands its
 * SortDirection to BaseComparer.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Mail.Wpf.CollectionView.Comparers
{
    internal sealed class DraftComparer : BaseComparer<MailMessageSummaryLight>
    {
        public DraftComparer(SortDirection sortDirection)
            : base(sortDirection)
        {
        }

        protected override int CompareInternal(MailMessageSummaryLight x, MailMessageSummaryLight y)
        {
            return x.CombinedFlags.HasFlag(MailMessageFlags.Draft).CompareTo(y.CombinedFlags.HasFlag(MailMessageFlags.Draft));
        }
    }
}

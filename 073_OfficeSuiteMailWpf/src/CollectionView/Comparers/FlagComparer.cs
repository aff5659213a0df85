/*
 * Orders mail summaries by whether their CombinedFlags include Flagged: unflagged messages compare
 * below flagged ones because bool.CompareTo puts false before true, and the constructor hands its
 * SortDirection to BaseComparer.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Mail.Wpf.CollectionView.Comparers
{
    internal sealed class FlagComparer : BaseComparer<MailMessageSummaryLight>
    {
        public FlagComparer(SortDirection sortDirection) : base(sortDirection)
        {
        }

        protected override int CompareInternal(MailMessageSummaryLight x, MailMessageSummaryLight y)
        {
            return x.CombinedFlags.HasFlag(MailMessageFlags.Flagged).CompareTo(y.CombinedFlags.HasFlag(MailMessageFlags.Flagged));
        }
    }
} 

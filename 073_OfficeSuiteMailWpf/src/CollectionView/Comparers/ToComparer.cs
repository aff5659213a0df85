/*
 * Orders mail summaries by their ToCache strings, using UnicodeNoCaseSqlCollation.Compare instead
 * of ordinary string comparison. The constructor hands its SortDirection to BaseComparer.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Mail.Wpf.CollectionView.Comparers
{
    internal class ToComparer : BaseComparer<MailMessageSummaryLight>
    {
        public ToComparer(SortDirection sortDirection) : base(sortDirection)
        {
        }

        protected override int CompareInternal(MailMessageSummaryLight x, MailMessageSummaryLight y)
        {
            return UnicodeNoCaseSqlCollation.Compare(x.ToCache, y.ToCache);
        }
    }
}

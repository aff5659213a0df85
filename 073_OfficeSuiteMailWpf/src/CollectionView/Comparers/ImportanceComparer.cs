/*
 * Orders mail summaries by comparing their Importance values with CompareTo, and the constructor
 * hands its SortDirection to BaseComparer.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Mail.Wpf.CollectionView.Comparers
{
    internal sealed class ImportanceComparer : BaseComparer<MailMessageSummaryLight>
    {
        public ImportanceComparer(SortDirection sortDirection)
            : base(sortDirection)
        {
        }

        protected override int CompareInternal(MailMessageSummaryLight x, MailMessageSummaryLight y)
        {
            return x.Importance.CompareTo(y.Importance);
        }
    }
}

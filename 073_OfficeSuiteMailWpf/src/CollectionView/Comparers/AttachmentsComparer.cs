/*
 * Orders mail summaries by whether they have attachments: bool.CompareTo puts false before true,
 * and the constructor hands its SortDirection to BaseComparer.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Mail.Wpf.CollectionView.Comparers
{
    internal sealed class AttachmentsComparer : BaseComparer<MailMessageSummaryLight>
    {
        public AttachmentsComparer(SortDirection sortDirection)
            : base(sortDirection)
        {
        }

        protected override int CompareInternal(MailMessageSummaryLight x, MailMessageSummaryLight y)
        {
            return x.HasAttachments.CompareTo(y.HasAttachments);
        }
    }
}

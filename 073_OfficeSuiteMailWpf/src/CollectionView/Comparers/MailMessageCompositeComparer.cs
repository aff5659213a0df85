/*
 * Builds a composite comparer for mail summaries from the comparers a caller supplies, followed by
 * three fixed ones. The fixed ones are local delivery date descending, then id ascending, then
 * account ascending. MergeWithDefaultComparers copies both sequences into one new list, caller
 * comparers first, and passes that list to the CompositeComparer base constructor.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Comparers;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Wpf.CollectionView.Comparers
{
    internal class MailMessageCompositeComparer : CompositeComparer<MailMessageSummaryLight>
    {
        /// <summary>
        /// A static list shared by every instance. Each merged list holds references to these same
        /// three comparer objects, not copies of them.
        /// </summary>
        private static List<IComparer<MailMessageSummaryLight>> defaultComparers = new List<IComparer<MailMessageSummaryLight>>()
        {
            new LocalDeliveryDateComparer(Framework.SortDirection.Descending),
            new IdComparer<MailMessageSummaryLight>(Framework.SortDirection.Ascending),
            new AccountComparer<MailMessageSummaryLight>(Framework.SortDirection.Ascending)
        };

        public MailMessageCompositeComparer(IEnumerable<IComparer<MailMessageSummaryLight>> comparers)
            : base(MergeWithDefaultComparers(comparers))
        {
        }

        private static IEnumerable<IComparer<MailMessageSummaryLight>> MergeWithDefaultComparers(IEnumerable<IComparer<MailMessageSummaryLight>> comparers)
        {
            List<IComparer<MailMessageSummaryLight>> finalComparers = new List<IComparer<MailMessageSummaryLight>>();
            finalComparers.AddRange(comparers);
            // The defaults go after the caller's comparers. If a caller passes a delivery-date
            // comparer, that key appears twice in the merged list.
            finalComparers.AddRange(defaultComparers);
            return finalComparers;
        }
    }
}

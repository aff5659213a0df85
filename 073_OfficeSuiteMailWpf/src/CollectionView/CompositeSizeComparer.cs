/*
 * Orders mail message summaries by size alone, in the given direction, by giving the base
 * composite comparer a one-item list holding a SizeComparer.
 */
using System.Collections.Generic;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.CollectionView.Comparers;

namespace OfficeSuite.Mail.Wpf.CollectionView
{
    internal sealed class CompositeSizeComparer : MailMessageCompositeComparer
    {
        public CompositeSizeComparer(SortDirection sortDirection)
            : base(new List<IComparer<MailMessageSummaryLight>>
            {
                new SizeComparer(sortDirection)
            })
        {}
    }   
}

/*
 * Wraps another comparer and negates its result; e.g. an ascending DateComparer wrapped here lists
 * the newest messages first.
 */
using GalreRex.Mail.Storage.Entities;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.Core.Comparers
{
    public class InversedComparer : IComparer<IMailMessageSummaryLight>
    {
        private readonly IComparer<IMailMessageSummaryLight> comparer;

        public InversedComparer(IComparer<IMailMessageSummaryLight> comparer)
        {
            this.comparer = comparer;
        }

        public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
        {
            return -comparer.Compare(x, y);
        }
    }
}

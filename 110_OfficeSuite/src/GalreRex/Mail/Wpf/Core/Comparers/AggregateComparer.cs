/*
 * Chains comparers into one ordering: they are tried in sequence and the first non-zero result
 * wins, so a later comparer only breaks ties left by the earlier ones.
 */
using GalreRex.Mail.Storage.Entities;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.Core.Comparers
{
    public class AggregateComparer : IComparer<IMailMessageSummaryLight>
    {
        protected readonly IEnumerable<IComparer<IMailMessageSummaryLight>> comparers;

        public AggregateComparer(IEnumerable<IComparer<IMailMessageSummaryLight>> comparers)
        {
            this.comparers = comparers;
        }

        public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
        {
            // With no comparers, or when every comparer ties, the pair compares equal.
            var result = 0;
            foreach(var comparer in comparers)
            {
                result = comparer.Compare(x, y);
                if (result != 0)
                {
                    break;
                }
            }
            return result;
        }
    }
}

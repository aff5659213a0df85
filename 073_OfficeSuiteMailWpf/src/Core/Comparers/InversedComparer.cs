/*
 * Reverses any wrapped summary comparer by negating its result, so equal items stay equal and the
 * wrapped ordering runs backwards.
 */
namespace OfficeSuite.Mail.Wpf.Core.Comparers;

using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;

public class InversedComparer : IComparer<IMailMessageSummaryLight>
{
    private readonly IComparer<IMailMessageSummaryLight> comparer;

    public InversedComparer(IComparer<IMailMessageSummaryLight> comparer)
    {
        this.comparer = comparer;
    }

    public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
    {
        return -this.comparer.Compare(x, y);
    }
}

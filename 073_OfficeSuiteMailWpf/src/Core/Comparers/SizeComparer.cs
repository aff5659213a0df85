/*
 * Orders message summaries by Size with a three-way comparison. Ascending puts smaller messages
 * first, and any other direction reverses that, putting larger messages first.
 */
namespace OfficeSuite.Mail.Wpf.Core.Comparers;

using System.Collections.Generic;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;

public class SizeComparer : IComparer<IMailMessageSummaryLight>
{
    private readonly SortDirection sortDirection;

    public SizeComparer(SortDirection sortDirection)
    {
        this.sortDirection = sortDirection;
    }

    public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
    {
        var result = x.Size < y.Size ? -1 : (x.Size > y.Size) ? 1 : 0;
        if (this.sortDirection != SortDirection.Ascending)
        {
            return -result;
        }

        return result;
    }
}

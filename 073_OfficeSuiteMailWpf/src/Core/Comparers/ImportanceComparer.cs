/*
 * Orders message summaries by Importance with a three-way comparison that yields -1, 0 or 1. Any
 * direction other than Ascending negates the result, which puts higher importance first.
 */
namespace OfficeSuite.Mail.Wpf.Core.Comparers;

using System.Collections.Generic;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;

public class ImportanceComparer : IComparer<IMailMessageSummaryLight>
{
    private readonly SortDirection sortDirection;

    public ImportanceComparer(SortDirection sortDirection)
    {
        this.sortDirection = sortDirection;
    }

    public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
    {
        var result = x.Importance < y.Importance ? -1 : (x.Importance > y.Importance) ? 1 : 0;
        if (this.sortDirection != SortDirection.Ascending)
        {
            return -result;
        }

        return result;
    }
}

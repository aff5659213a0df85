/*
 * Orders message summaries by account id, then by message id within one account. Any direction
 * other than Ascending reverses both keys.
 */
namespace OfficeSuite.Mail.Wpf.Core.Comparers;

using System.Collections.Generic;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;

public class IdComparer : IComparer<IMailMessageSummaryLight>
{
    private readonly SortDirection sortDirection;

    public IdComparer(SortDirection sortDirection)
    {
        this.sortDirection = sortDirection;
    }

    public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
    {
        // Example, ascending: account 1 message 9 sorts before account 2 message 1, because the
        // account decides the order before message ids are compared. The explicit < and > tests
        // give exactly -1, 0 or 1.
        var accountIdComparison = x.Account.Id < y.Account.Id ? -1 : (x.Account.Id > y.Account.Id) ? 1 : 0;
        if (accountIdComparison != 0)
        {
            if (this.sortDirection != SortDirection.Ascending)
            {
                return -accountIdComparison;
            }
            else
            {
                return accountIdComparison;
            }
        }

        var messageComparison = x.Id < y.Id ? -1 : (x.Id > y.Id) ? 1 : 0;
        if (this.sortDirection != SortDirection.Ascending)
        {
            return -messageComparison;
        }

        return messageComparison;
    }
}

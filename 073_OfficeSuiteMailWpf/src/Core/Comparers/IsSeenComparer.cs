/*
 * Orders summaries by the Seen flag in their combined flags. Ascending puts unseen items before
 * seen ones, and any other direction puts seen items first.
 */
namespace OfficeSuite.Mail.Wpf.Core.Comparers;

using System.Collections.Generic;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;

public class IsSeenComparer : IComparer<IMailMessageSummaryLight>
{
    private readonly SortDirection sortDirection;

    public IsSeenComparer(SortDirection sortDirection)
    {
        this.sortDirection = sortDirection;
    }

    public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
    {
        // Both items must implement IHasCombinedFlags for this cast. Items with the same Seen
        // state compare as 0.
        bool xSeen = ((IHasCombinedFlags)x).CombinedFlags.HasFlag(MailMessageFlags.Seen);
        bool ySeen = ((IHasCombinedFlags)y).CombinedFlags.HasFlag(MailMessageFlags.Seen);
        var result = xSeen == ySeen ? 0 : xSeen ? 1 : -1;
        if (sortDirection != SortDirection.Ascending)
        {
            return -result;
        }

        return result;
    }
}

/*
 * Orders message summaries by whether their combined flags include Flagged. Ascending puts
 * unflagged items before flagged ones, and any other direction reverses that.
 */
namespace OfficeSuite.Mail.Wpf.Core.Comparers;

using System.Collections.Generic;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;

public class IsFlaggedComparer : IComparer<IMailMessageSummaryLight>
{
    private readonly SortDirection sortDirection;

    public IsFlaggedComparer(SortDirection sortDirection)
    {
        this.sortDirection = sortDirection;
    }

    public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
    {
        // Each summary must implement IHasCombinedFlags, or this cast throws InvalidCastException.
        // Two flagged items, or two unflagged ones, compare as 0.
        bool xFlagged = ((IHasCombinedFlags)x).CombinedFlags.HasFlag(MailMessageFlags.Flagged);
        bool yFlagged = ((IHasCombinedFlags)y).CombinedFlags.HasFlag(MailMessageFlags.Flagged);
        var result = xFlagged == yFlagged ? 0 : xFlagged ? 1 : -1;
        if (sortDirection != SortDirection.Ascending)
        {
            return -result;
        }

        return result;
    }
}

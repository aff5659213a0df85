/*
 * Orders message summaries by their cached sender text using invariant-culture comparison. The
 * comparison is either case-sensitive or case-insensitive, as chosen at construction, and the
 * result is flipped for descending order.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Wpf.Core.Comparers
{
  public class FromComparer : IComparer<IMailMessageSummaryLight>
  {
    private readonly SortDirection sortDirection;

    private readonly bool ignoreCase;

    public FromComparer(SortDirection sortDirection, bool ignoreCase)
    {
      this.sortDirection = sortDirection;
      this.ignoreCase = ignoreCase;
    }

    public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
    {
      // string.Compare sorts a null SenderCache before any non-null value, so messages without a
      // cached sender come first in ascending order.
      var compared = string.Compare(x.SenderCache, y.SenderCache, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture);
      return sortDirection == SortDirection.Ascending ? compared : -compared;
    }
  }
}

/*
 * Orders message summaries by UTC delivery date, either oldest first for ascending or newest first
 * otherwise.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Wpf.Core.Comparers
{
  public class DateComparer : IComparer<IMailMessageSummaryLight>
  {
    private readonly SortDirection sortDirection;

    public DateComparer(SortDirection sortDirection)
    {
      this.sortDirection = sortDirection;
    }

    public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
    {
      var compared = DateTime.Compare(x.UtcDeliveryDate, y.UtcDeliveryDate);
      // Any direction other than Ascending negates the result, so -1 (x earlier) becomes 1 and x
      // sorts after y.
      return sortDirection == SortDirection.Ascending ? compared : -compared;
    }
  }
}

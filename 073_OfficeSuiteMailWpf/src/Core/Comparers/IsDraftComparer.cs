/*
 * Orders message summaries by whether the Draft flag is set, reversing the order when the
 * direction is not ascending.
 */
using System.Collections.Generic;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Wpf.Core.Comparers
{
  public class IsDraftComparer : IComparer<IMailMessageSummaryLight>
  {
    private readonly SortDirection sortDirection;

    public IsDraftComparer(SortDirection sortDirection)
    {
      this.sortDirection = sortDirection;
    }

    public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
    {
      // HasFlag checks only the Draft bit, so other combined flags do not affect the order.
      var xHasDraftFlag = x.CombinedFlags.HasFlag(Mail.Common.Enums.MailMessageFlags.Draft);
      var yHasDraftFlag = y.CombinedFlags.HasFlag(Mail.Common.Enums.MailMessageFlags.Draft);
      // A draft counts as greater: x draft and y not gives 1, so ascending puts non-drafts first
      // and descending puts drafts first; two drafts or two non-drafts compare equal, leaving ties
      // to other comparers.
      var compared = xHasDraftFlag == yHasDraftFlag ? 0 : xHasDraftFlag ? 1 : -1;
      return sortDirection == SortDirection.Ascending ? compared : -compared;
    }
  }
}

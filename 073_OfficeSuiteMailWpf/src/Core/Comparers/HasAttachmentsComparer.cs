/*
 * Orders message summaries by whether they have attachments, after which direction may flip the
 * result.
 */
using System.Collections.Generic;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Wpf.Core.Comparers
{
  public class HasAttachmentsComparer : IComparer<IMailMessageSummaryLight>
  {
    private readonly SortDirection sortDirection;

    public HasAttachmentsComparer(SortDirection sortDirection)
    {
      this.sortDirection = sortDirection;
    }

    public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
    {
      // Without attachments maps to the lower value: with x=false and y=true the result is -1, so
      // ascending lists messages without attachments first.
      var compared = x.HasAttachments == y.HasAttachments ? 0 : x.HasAttachments ? 1 : -1;
      return sortDirection == SortDirection.Ascending ? compared : -compared;
    }
  }
}

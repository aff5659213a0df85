/*
 * Orders message summaries by subject using invariant-culture comparison. Case sensitivity is
 * fixed at construction, and any direction other than Ascending negates the result.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Wpf.Core.Comparers
{
  public class SubjectComparer : IComparer<IMailMessageSummaryLight>
  {
    private readonly SortDirection sortDirection;

    private readonly bool ignoreCase;

    public SubjectComparer(SortDirection sortDirection, bool ignoreCase)
    {
      this.sortDirection = sortDirection;
      this.ignoreCase = ignoreCase;
    }

    public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
    {
      // A null Subject sorts before any non-null subject in ascending order, because
      // string.Compare places null first.
      var compared = string.Compare(x.Subject, y.Subject, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture);
      return sortDirection == SortDirection.Ascending ? compared : -compared;
    }
  }
}

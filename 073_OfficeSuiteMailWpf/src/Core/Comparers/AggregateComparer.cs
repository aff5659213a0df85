/*
 * Orders message summaries by trying a sequence of comparers in turn, so later comparers only
 * break ties left by earlier ones.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Wpf.Core.Comparers
{
  public class AggregateComparer : IComparer<IMailMessageSummaryLight>
  {
    protected readonly IEnumerable<IComparer<IMailMessageSummaryLight>> comparers;

    public AggregateComparer(IEnumerable<IComparer<IMailMessageSummaryLight>> comparers)
    {
      this.comparers = comparers;
    }

    public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
    {
      int compared = 0;
      // The comparers are enumerated again on every call, and the first non-zero result wins; an
      // empty sequence makes every pair compare equal (0).
      foreach (var comparer in comparers)
      {
        compared = comparer.Compare(x, y);
        if (compared != 0)
          break;
      }

      return compared;
    }
  }
}

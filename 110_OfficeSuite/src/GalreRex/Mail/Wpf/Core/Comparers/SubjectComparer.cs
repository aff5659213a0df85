/*
 * Orders message summaries by subject using invariant-culture comparison, optionally ignoring
 * case, reversed for any direction other than ASC.
 */
using GalreRex.Mail.Storage.Entities;
using GalreRex.Storage.Enums;
using System;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.Core.Comparers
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
            // A null Subject sorts before any text; with ignoreCase, "Plan" and "plan" tie, which
            // leaves the decision to a following comparer.
            var result = String.Compare(x.Subject, y.Subject,
                  ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture);
            if (sortDirection != SortDirection.ASC)
            {
                return -result;
            }
            return result;
        }
    }
}

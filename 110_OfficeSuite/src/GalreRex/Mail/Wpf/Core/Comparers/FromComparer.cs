/*
 * Orders message summaries by their sender cache text using invariant-culture comparison,
 * optionally ignoring case, reversed for any direction other than ASC.
 */
using GalreRex.Mail.Storage.Entities;
using GalreRex.Storage.Enums;
using System;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.Core.Comparers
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
            // A null SenderCache sorts before any text; with ignoreCase, "anna" and "Anna" tie,
            // which leaves the decision to a following comparer.
            var result = String.Compare(x.SenderCache, y.SenderCache,
                ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture);
            if (sortDirection != SortDirection.ASC)
            {
                return -result;
            }
            return result;
        }
    }
}

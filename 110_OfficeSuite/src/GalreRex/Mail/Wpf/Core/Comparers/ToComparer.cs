/*
 * Orders message summaries by their recipient cache text using invariant-culture comparison,
 * optionally ignoring case, reversed for any direction other than ASC.
 */
using GalreRex.Mail.Storage.Entities;
using GalreRex.Storage.Enums;
using System;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.Core.Comparers
{
    public class ToComparer : IComparer<IMailMessageSummaryLight>
    {
        private readonly SortDirection sortDirection;
        private readonly bool ignoreCase;

        public ToComparer(SortDirection sortDirection, bool ignoreCase)
        {
            this.sortDirection = sortDirection;
            this.ignoreCase = ignoreCase;
        }

        public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
        {
            // A null ToCache sorts before any text; with ignoreCase, differences in case alone
            // give a tie.
            var result = String.Compare(x.ToCache, y.ToCache,
                ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture);
            if (sortDirection != SortDirection.ASC)
            {
                return -result;
            }
            return result;
        }
    }
}

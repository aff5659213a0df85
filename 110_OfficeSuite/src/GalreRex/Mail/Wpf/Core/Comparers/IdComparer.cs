/*
 * Orders message summaries by numeric Id, ascending for ASC and reversed otherwise.
 */
using GalreRex.Mail.Storage.Entities;
using GalreRex.Storage.Enums;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.Core.Comparers
{
    public class IdComparer : IComparer<IMailMessageSummaryLight>
    {
        private readonly SortDirection sortDirection;

        public IdComparer(SortDirection sortDirection)
        {
            this.sortDirection = sortDirection;
        }

        public int Compare(IMailMessageSummaryLight x, IMailMessageSummaryLight y)
        {
            // Explicit comparisons instead of subtraction give -1, 0 or 1 and cannot overflow,
            // even for Ids far apart.
            var result = x.Id < y.Id ? -1 : (x.Id > y.Id ? 1 : 0);
            if (sortDirection != SortDirection.ASC)
            {
                return -result;
            }
            return result;
        }
    }
}

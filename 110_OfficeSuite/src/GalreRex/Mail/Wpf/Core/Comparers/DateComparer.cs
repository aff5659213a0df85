/*
 * Orders message summaries by UTC delivery date, with the earliest first for ASC.
 */
using GalreRex.Mail.Storage.Entities;
using GalreRex.Storage.Enums;
using System;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.Core.Comparers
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
            var result = DateTime.Compare(x.UtcDeliveryDate, y.UtcDeliveryDate);
            // Any direction other than ASC negates the result, so the newest message comes first.
            if (sortDirection != SortDirection.ASC)
            {
                return -result;
            }
            return result;
        }
    }
}

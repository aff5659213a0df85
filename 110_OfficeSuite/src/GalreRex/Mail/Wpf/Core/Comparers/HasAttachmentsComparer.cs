/*
 * Orders message summaries by whether they have attachments.
 */
using GalreRex.Mail.Storage.Entities;
using GalreRex.Storage.Enums;
using System;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.Core.Comparers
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
            // bool.CompareTo puts false before true, so ASC lists messages without attachments
            // first; other directions negate this.
            var compare = x.HasAttachments.CompareTo(y.HasAttachments);
            if (sortDirection != SortDirection.ASC)
            {
                return -compare;
            }
            return compare;
        }
    }
}

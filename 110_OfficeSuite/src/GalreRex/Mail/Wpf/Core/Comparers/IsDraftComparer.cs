/*
 * Orders message summaries by whether the Draft bit is set in their combined flags, reversed for
 * any direction other than ASC.
 */
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Storage.Enums;
using System;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.Core.Comparers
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
            // The flags are cast to MailMessageFlags to test the bit; bool.CompareTo puts
            // non-drafts before drafts under ASC.
            var xHasBit = ((MailMessageFlags)x.CombinedFlags).HasFlag(MailMessageFlags.Draft);
            var yHasBit = ((MailMessageFlags)y.CombinedFlags).HasFlag(MailMessageFlags.Draft);
            var compare = xHasBit.CompareTo(yHasBit);
            if (sortDirection != SortDirection.ASC)
            {
                return -compare;
            }
            return compare;
        }
    }
}

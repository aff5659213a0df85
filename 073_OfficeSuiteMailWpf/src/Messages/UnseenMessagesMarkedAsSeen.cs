/*
 * Data carrier holding only a sequence of account items, with no logic of its own.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Wpf.Messages
{
    public class UnseenMessagesMarkedAsSeen
    {
        public IEnumerable<AccountItem> AccountMessages { get; set; }
    }
}

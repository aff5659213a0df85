using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Messages
{
    /// <summary>
    /// Raised with an account and its newly created unseen messages. The sequence is stored as
    /// passed, not materialised.
    /// </summary>
    public class AccountUnseenMessagesCreatedEventArgs : EventArgs
    {
        public AccountUnseenMessagesCreatedEventArgs(Account account, IEnumerable<MailMessageSummary> messages)
        {
            this.Account = account;
            this.Messages = messages;
        }

        public Account Account
        {
            get;
        }

        public IEnumerable<MailMessageSummary> Messages
        {
            get;
        }
    }
}

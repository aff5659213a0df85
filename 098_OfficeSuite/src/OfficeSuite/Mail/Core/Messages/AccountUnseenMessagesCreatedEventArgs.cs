using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using System;
using System.Collections.Generic;
using System.Linq;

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

        /// <summary>
        /// The ids of the messages, the folder they came to, the folder's sync date before them and whether they came
        /// while the account idled online rather than during its full synchronisation (what the unseen-messages
        /// notificator reads).
        /// </summary>
        public IEnumerable<ulong> MessageIds => Messages.Select(m => m.Id);

        public OfficeSuite.Mail.Common.Enums.MailFolderAttributes DestinationFolderAttributes { get; set; }

        public DateTime? SyncDate { get; set; }

        public bool InIdle { get; set; }
    }
}

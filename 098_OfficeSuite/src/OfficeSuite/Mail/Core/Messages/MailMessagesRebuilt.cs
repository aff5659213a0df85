/*
 * Event data for a rebuild of mail messages: the rebuilt summaries, a set of AccountItem ids and
 * the thread messages deleted along the way. All three are fixed at construction.
 */
using OfficeSuite.Mail.Core.Services;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Messages
{
    public class MailMessagesRebuilt : EventArgs
    {
        /// <summary>
        /// The two-argument form passes an empty array, so DeletedThreadMessages is empty rather
        /// than null and handlers can iterate it without a check.
        /// </summary>
        public MailMessagesRebuilt(IReadOnlyList<MailMessageSummary> messages, HashSet<AccountItem> ids) : this(messages, ids, new ThreadMessage[] { }) { }

        public MailMessagesRebuilt(IReadOnlyList<MailMessageSummary> messages, HashSet<AccountItem> ids, IReadOnlyList<ThreadMessage> deletedThreadMessages)
        {
            this.Messages = messages;
            this.Ids = ids;
            this.DeletedThreadMessages = deletedThreadMessages;
        }

        public IReadOnlyList<MailMessageSummary> Messages
        {
            get;
        }

        public HashSet<AccountItem> Ids
        {
            get;
        }

        public IReadOnlyList<ThreadMessage> DeletedThreadMessages
        {
            get;
        }
    }
}

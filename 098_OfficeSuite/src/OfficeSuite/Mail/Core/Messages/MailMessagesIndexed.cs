/*
 * Event data that carries full message summaries after indexing, where MailMessageIdsIndexed
 * carries only ids.
 */
using OfficeSuite.Mail.Storage.Entities;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Messages
{
    public class MailMessagesIndexed : EventArgs
    {
        public IEnumerable<MailMessageSummary> Messages
        {
            get;
            set;
        }
    }
}

/*
 * Event arguments carrying mail message summaries; Messages defaults to an empty sequence rather
 * than null.
 */
namespace OfficeSuite.Mail.Core.EventArguments
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using OfficeSuite.Mail.Storage.Entities;

    public class UnreadMessagesCreatedEventArgs : EventArgs
    {
        public IEnumerable<MailMessageSummary> Messages { get; set; } = Enumerable.Empty<MailMessageSummary>();
    }
}

/*
 * Carries the data for updating a stored message: its body, subject and UTC date, the address
 * lists by role, and its parts split into attachments and non-attachments, each paired with a mail
 * account. Every collection starts empty, so Addresses can union them without null checks unless a
 * caller assigns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Mail.Core
{
    public class MessageUpdateData
    {
        public IEnumerable<UpdateAttachmentData> NonAttachments { get; set; } = Enumerable.Empty<UpdateAttachmentData>();

        public IEnumerable<UpdateAttachmentData> Attachments { get; set; } = Enumerable.Empty<UpdateAttachmentData>();

        public IEnumerable<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress> From { get; set; } = Enumerable.Empty<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress>();

        public IEnumerable<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress> Sender { get; set; } = Enumerable.Empty<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress>();

        public IEnumerable<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress> To { get; set; } = Enumerable.Empty<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress>();

        public IEnumerable<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress> Cc { get; set; } = Enumerable.Empty<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress>();

        public IEnumerable<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress> Bcc { get; set; } = Enumerable.Empty<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress>();

        public IEnumerable<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress> Addresses
        {
            get
            {
                // Recomputed on each read. Union drops duplicates by the address type's equality,
                // so an address in both From and Sender appears once, and order follows From,
                // Sender, To, Cc, Bcc.
                return From.Union(Sender).Union(To).Union(Cc).Union(Bcc);
            }
        }

        public string Body { get; set; }

        public string Subject { get; set; }

        public DateTime UtcDate { get; set; }
    }

    public class UpdateAttachmentData
    {
        public OfficeSuite.Mail.Storage.Entities.MailMessagePart MessagePart { get; set; }

        public IMailAccount MailAccount { get; set; }
    }
}

/*
 * Holds the data for a message being composed as a mutable bag of properties with defaults, not
 * null, for the required collections. All recipients of every role live in one Addresses sequence.
 * From, Sender, To, Cc, Bcc and ReplyTo are filtered views over it.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Mail.Core
{
    public class MailCompositionData
    {
        /// <summary>
        /// Starts empty rather than null, so code that reads it needs no null check.
        /// </summary>
        public string Subject { get; set; } = string.Empty;
        public MailImportance Importance { get; set; } = MailImportance.Normal;

        /// <summary>
        /// These threading and header fields are nullable, and a null value here means the value
        /// was never set.
        /// </summary>
        public string? MessageId { get; set; }
        public string? InReplyTo { get; set; }
        public IEnumerable<string>? References { get; set; }
        public IReadOnlyDictionary<string, string>? AdditionalHeaders { get; set; }

        public IEnumerable<MailMessageSummaryAddress> Addresses { get; set; } = Enumerable.Empty<MailMessageSummaryAddress>();
        /// <summary>
        /// A new Where filter over the current Addresses is built on each access, so reassigning
        /// Addresses is seen on the next read; if Addresses is set to null, every role view returns
        /// null.
        /// </summary>
        public IEnumerable<MailMessageSummaryAddress>? From => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.From);
        public IEnumerable<MailMessageSummaryAddress>? Sender => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.Sender);
        public IEnumerable<MailMessageSummaryAddress>? To => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.To);
        public IEnumerable<MailMessageSummaryAddress>? Cc => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.Cc);
        public IEnumerable<MailMessageSummaryAddress>? Bcc => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.Bcc);
        public IEnumerable<MailMessageSummaryAddress>? ReplyTo => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.ReplyTo);

        public IEnumerable<MailMessageAddressGroupMetadata> AddressGroupMetadatas { get; set; } = Enumerable.Empty<MailMessageAddressGroupMetadata>();
        /// <summary>
        /// Part identifiers are kept in three separate sequences, each defaulting to empty.
        /// </summary>
        public IEnumerable<AccountMessagePartId> StaticBodies { get; set; } = Enumerable.Empty<AccountMessagePartId>();
        public IEnumerable<AccountMessagePartId> Attachments { get; set; } = Enumerable.Empty<AccountMessagePartId>();
        public IEnumerable<AccountMessagePartId> NonAttachments { get; set; } = Enumerable.Empty<AccountMessagePartId>();

        public AccountItem? LastSavedDraftMessage { get; set; }
    }
}

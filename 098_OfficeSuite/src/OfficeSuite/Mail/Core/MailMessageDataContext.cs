/*
 * Holds the pieces gathered for one mail message: body text, subject, address lists, extra
 * headers, attachment part metadata, embedded message items and address group metadata. Every
 * collection starts empty rather than null, so the combined Addresses view can be enumerated
 * before any list has been assigned.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Mail.Core
{
    public class MailMessageDataContext
    {
        public string Body { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// The lists are unioned lazily on every enumeration, which drops duplicates by the address
        /// type's equality. An address that appears in both From and Cc is therefore yielded once,
        /// in its From position.
        /// </summary>
        public IEnumerable<MailMessageSummaryAddress> Addresses => From.Union(Sender).Union(To).Union(Cc).Union(Bcc);
        public IReadOnlyDictionary<string, string> AdditionalHeaders { get; set; } = new Dictionary<string, string>();

        public IEnumerable<MailMessageSummaryAddress> From { get; set; } = Enumerable.Empty<MailMessageSummaryAddress>();
        public IEnumerable<MailMessageSummaryAddress> Sender { get; set; } = Enumerable.Empty<MailMessageSummaryAddress>();
        public IEnumerable<MailMessageSummaryAddress> To { get; set; } = Enumerable.Empty<MailMessageSummaryAddress>();
        public IEnumerable<MailMessageSummaryAddress> Cc { get; set; } = Enumerable.Empty<MailMessageSummaryAddress>();
        public IEnumerable<MailMessageSummaryAddress> Bcc { get; set; } = Enumerable.Empty<MailMessageSummaryAddress>();
        /// <summary>
        /// This is a concrete List, unlike the other collections, so callers can add attachment
        /// metadata in place.
        /// </summary>
        public List<MailMessagePartMetadata> AttachmentMessagePartMetadatas { get; set; } = new List<MailMessagePartMetadata>();
        public IEnumerable<AccountItem> Rfc822Messages { get; set; } = Enumerable.Empty<AccountItem>();

        public IEnumerable<MailMessageAddressGroupMetadata> GroupMetadatas { get; set; } = Enumerable.Empty<MailMessageAddressGroupMetadata>();
    }
}

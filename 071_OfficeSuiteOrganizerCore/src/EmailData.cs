/*
 * Holds one email message's subject, body, importance, address lists, extra headers and MIME
 * parts. Parts and headers are added through methods and exposed read-only. Attachments and
 * calendar parts are filtered views over the same part list.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Organizer.Core
{
    public class EmailData
    {
        public string Body { get; set; } = string.Empty;

        public string Subject { get; set; } = string.Empty;

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        private List<EmailPart> parts = new List<EmailPart>();

        public MailImportance Importance { get; set; } = MailImportance.Normal;

        public IEnumerable<IEmailAddress> From { get; set; } = Enumerable.Empty<IEmailAddress>();

        public IEnumerable<IEmailAddress> Sender { get; set; } = Enumerable.Empty<IEmailAddress>();

        public IEnumerable<IEmailAddress> To { get; set; } = Enumerable.Empty<IEmailAddress>();

        public IEnumerable<IEmailAddress> Cc { get; set; } = Enumerable.Empty<IEmailAddress>();

        public IEnumerable<IEmailAddress> Bcc { get; set; } = Enumerable.Empty<IEmailAddress>();

        public IEnumerable<IEmailAddress> ReplyTo { get; set; } = Enumerable.Empty<IEmailAddress>();

        /// <summary>
        /// Union is evaluated lazily on each enumeration and drops duplicates under the elements'
        /// default equality, so the same address object listed in From and To appears once.
        /// </summary>
        public IEnumerable<IEmailAddress> Addresses => From.Union(Sender).Union(To).Union(Cc).Union(Bcc).Union(ReplyTo);

        public IEnumerable<EmailPart> Parts => parts;

        /// <summary>
        /// The part list is created at construction and never replaced, so these views give empty
        /// sequences, not null, when no part matches.
        /// </summary>
        public IEnumerable<EmailAttachment> Attachments => Parts?.OfType<EmailAttachment>();

        public IEnumerable<CalendarPart> CalendarParts => Parts?.OfType<CalendarPart>();

        public IReadOnlyDictionary<string, string> AdditionalHeaders => headers;

        public void AddPart(EmailPart emailPart)
        {
            parts.Add(emailPart);
        }

        public void AddHeader(string key, string value)
        {
            // Assigning through the indexer replaces the value of a repeated key instead of
            // throwing, as Dictionary.Add would.
            headers[key] = value;
        }
    }
}

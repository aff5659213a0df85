/*
 * Builds the MIME pieces of a message being composed from a stored MailMessageSummary plus a
 * separate HTML body, filling the collections inherited from BaseMimeEntityData. Header fields and
 * addresses are copied as stored, with no group expansion. Calendar bodies are taken from summary
 * parts flagged TextCalendar, and no invite.ics attachment is added.
 */
using System.Collections.Generic;
using System.Linq;
using MimeKit;
using QuareFen;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Mime.MimeEntityData
{
    internal class MailCompositionMimeMessageData : BaseMimeEntityData
    {
        public MailCompositionMimeMessageData(string body, MailMessageSummary mailMessageSummary, IReadOnlyDictionary<string, string> additionalHeaders, IMailMessageContentDecoder mailMessageContentDecoder) :
            base(mailMessageContentDecoder)
        {
            Guard.ArgumentIsNotNull(mailMessageSummary);

            // An existing Message-Id is kept, so building the same summary twice gives the same
            // id. Only a null or empty id causes a new one to be generated.
            if (!string.IsNullOrEmpty(mailMessageSummary.MessageId))
            {
                MessageId = mailMessageSummary.MessageId;
            }
            else
            {
                MessageId = SafeMessageId.Generate();
            }

            Subject = mailMessageSummary?.Subject ?? string.Empty;
            InReplyTo = mailMessageSummary.InReplyTo;
            // References are stored as one string joined by '|'. For example, "<a@x>|<b@x>" gives
            // two entries, and null gives an empty list.
            References = mailMessageSummary.References?.Split('|')?.ToList() ?? new List<string>();
            Importance = (MessageImportance)mailMessageSummary.Importance;

            // Additional headers are optional; null adds none.
            if (additionalHeaders != null)
            {
                foreach (KeyValuePair<string, string> header in additionalHeaders)
                {
                    AddAdditionalHeader(header.Key, header.Value);
                }
            }

            MailMessageSummaryAddress? sender = mailMessageSummary.Sender?.FirstOrDefault();
            Sender = sender is null ? null : new(sender.Name, sender.Address);

            var emailFrom = mailMessageSummary.From;
            from.AddRange(emailFrom?.Select(a => new MailboxAddress(a.Name, a.Address)));
            to.AddRange(mailMessageSummary.To?.Select(a => new MailboxAddress(a.Name, a.Address)));
            cc.AddRange(mailMessageSummary.Cc?.Select(a => new MailboxAddress(a.Name, a.Address)));
            bcc.AddRange(mailMessageSummary.Bcc?.Select(a => new MailboxAddress(a.Name, a.Address)));

            // Body can be expanded to HTML and plain text
            TextPart bodyHtml = new("html") { Text = body };
            bodies.Add(bodyHtml);
            TextPart bodyPlain = new("plain") { Text = new HtmlToTextConverter().Convert(body) };
            // The plain text is converted from the same HTML body that was passed in, not from the
            // summary's own bodies.
            bodies.Add(bodyPlain);

            // Calendar
            foreach (MailMessagePart calendarPart in mailMessageSummary.Bodies.Where(x => x.Types.HasFlag(MailMessagePartTypes.TextCalendar)))
            {
                // Each body part with the TextCalendar flag becomes one more text body after the
                // HTML and plain parts.
                TextPart calendarTextPart = CreateCalendarTextPart(calendarPart);
                bodies.Add(calendarTextPart);
            }

            // Inline and file attachments
            var inlineContent = mailMessageSummary.MessageParts.Except(mailMessageSummary.Bodies).ToList().Except(mailMessageSummary.Attachments).Where(i => !string.IsNullOrEmpty(i.ContentId)).ToList();
            // Inline candidates exclude the summary's bodies and attachments and need a non-empty
            // ContentId. File attachments are added before any linked resources.
            attachments.AddRange(mailMessageSummary?.Attachments?.Select(a => CreateMimeAttachment(a)));

            // Inline parts that the given body does not reference are dropped. The summary's
            // MessageId is passed along with each check.
            foreach (var part in inlineContent)
            {
                if (IsInlineAttachmentPresentInBody(part.ContentId, body, mailMessageSummary.MessageId)) // check is content labeled with ContentId is placed in message body
                {
                    linkedResources.Add(CreateMimeInlineContent(part));
                }
            }
        }
    }
}

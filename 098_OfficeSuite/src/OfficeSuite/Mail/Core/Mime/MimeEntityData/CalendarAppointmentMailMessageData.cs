/*
 * Turns an EmailData into the MIME pieces of an outgoing message with calendar content, filling
 * the collections inherited from BaseMimeEntityData. The constructor does all the work in one
 * pass: headers, then addresses, then bodies, then calendar parts, then attachments and inline
 * resources. Each private helper turns one input part into a MimeKit entity. Every address list
 * goes through mailGroupExpander.ExpandAddresses before it becomes MailboxAddress values.
 */
using System.Linq;
using MimeKit;
using MimeKit.Utils;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Mail.Core.Mime.MimeEntityData
{
    internal class CalendarAppointmentMailMessageData : BaseMimeEntityData
    {
        private readonly Interfaces.IMailGroupExpander mailGroupExpander;

        public CalendarAppointmentMailMessageData(EmailData emailData, IMailMessageContentDecoder mailMessageContentDecoder, Interfaces.IMailGroupExpander mailGroupExpander) :
            base(mailMessageContentDecoder)
        {
            this.mailGroupExpander = mailGroupExpander;
            // A fresh Message-Id is always generated here; EmailData supplies none.
            MessageId = SafeMessageId.Generate();
            Subject = emailData.Subject ?? string.Empty;
            // The cast copies the numeric value, so it depends on both importance enumerations
            // using the same numbers.
            Importance = (MessageImportance)emailData.Importance;

            foreach (var header in emailData.AdditionalHeaders)
            {
                AddAdditionalHeader(header.Key, header.Value);
            }

            // Only the first sender is used. A null or empty Sender list leaves Sender null.
            Organizer.Core.Interfaces.IEmailAddress sender = emailData.Sender?.FirstOrDefault();
            Sender = sender is null ? null : new(sender.Name, sender.Address);

            var emailFrom = emailData.From;
            from.AddRange(mailGroupExpander.ExpandAddresses(emailFrom).Select(a => new MailboxAddress(a.Name, a.Address)));

            var to = mailGroupExpander.ExpandAddresses(emailData.To);
            this.to.AddRange(to.Select(a => new MailboxAddress(a.Name, a.Address)));

            cc.AddRange(mailGroupExpander.ExpandAddresses(emailData.Cc).Select(a => new MailboxAddress(a.Name, a.Address)));

            bcc.AddRange(mailGroupExpander.ExpandAddresses(emailData.Bcc).Select(a => new MailboxAddress(a.Name, a.Address)));

            // Body can be expanded to HTML and plain text
            TextPart body = new("html") { Text = emailData.Body };
            bodies.Add(body);
            // The plain-text alternative is derived from the same HTML by HtmlToTextConverter, so
            // both bodies hold the same text. The HTML part goes first, then plain text, then the
            // calendar parts.
            TextPart bodyPlain = new("plain") { Text = new HtmlToTextConverter().Convert(emailData.Body) };
            bodies.Add(bodyPlain);

            // Calendar
            foreach (CalendarPart calendarPart in emailData.CalendarParts)
            {
                // Every calendar part always becomes a text body. SkipAttachmentPart only
                // suppresses the extra invite.ics attachment for that part.
                TextPart calendarTextPart = CreateCalendarTextPart(calendarPart);
                bodies.Add(calendarTextPart);

                if (!calendarPart.SkipAttachmentPart)
                {
                    attachments.Add(CreateCalendarAttachmentPart(calendarPart));
                }
            }

            // Inline and file attachments
            var inlineContent = emailData.Parts.Except(emailData.Attachments).Where(i => !string.IsNullOrEmpty(i.ContentId)).ToList();
            // Inline candidates are the parts that are not file attachments and that carry a
            // non-empty ContentId. File attachments are added before any of them.
            attachments.AddRange(emailData.Attachments.Select(a => CreateMimeAttachment(a)));

            // An inline part that the body does not reference is dropped and is added neither as a
            // linked resource nor as an attachment.
            foreach (var part in inlineContent)
            {
                if (IsInlineAttachmentPresentInBody(part.ContentId, emailData.Body, null)) // check is content labeled with ContentId is placed in message body
                {
                    linkedResources.Add(CreateMimeInlineContent(part));
                }
            }
        }

        private MimeEntity CreateMimeAttachment(EmailAttachment emailAttachment)
        {
            // The factory gets base64 encoding. The MIME type decides whether the result is
            // handled below as a MimePart or a MessagePart.
            var result = MimeEntityFactory.CreateAttachmentMimeEntity(emailAttachment.MimeType, emailAttachment.MimeSubType, emailAttachment.FileName, "base64", null);

            // Any type other than message/rfc822 gets its raw bytes as content. An rfc822
            // attachment is parsed with MimeMessage.Load and embedded as a whole message; if its
            // content is null, Message stays unset.
            if (emailAttachment.MimeType != "message" || emailAttachment.MimeSubType != "rfc822")
            {
                (result as MimePart).Content = emailAttachment.Content == null ? null : new MimeContent(emailAttachment.Content);
            }
            else if (emailAttachment.Content != null)
            {
                (result as MessagePart).Message = emailAttachment.Content == null ? null : MimeMessage.Load(emailAttachment.Content);
            }

            return result;
        }

        private MimeEntity CreateMimeInlineContent(EmailPart inlineContent)
        {
            // The part keeps the ContentId that the body refers to. Its content is attached only
            // when present.
            MimePart mimePart = MimeEntityFactory.CreateInlineContentMimePart(inlineContent.MimeType, inlineContent.MimeSubType, inlineContent.ContentId, inlineContent.FileName);

            if (inlineContent.Content != null)
            {
                mimePart.Content = inlineContent.Content == null ? null : new MimeContent(inlineContent.Content);
            }

            return mimePart;
        }

        private TextPart CreateCalendarTextPart(CalendarPart calendarPart)
        {
            // TextPart builds text/ from the subtype, so a subtype of "calendar" gives
            // text/calendar. The transfer encoding is parsed from the part's string.
            TextPart calendarTextPart = new(calendarPart.MimeSubType)
            {
                ContentTransferEncoding = ContentTransferEncoding.FromString(calendarPart.ContentTransferEncoding),
                FileName = calendarPart.FileName,
            };

            // The charset is set only when given; otherwise the MimeKit default stays.
            if (calendarPart.Charset != null)
            {
                calendarTextPart.ContentType.CharsetEncoding = calendarPart.Charset;
            }

            // Adds the iCalendar method, such as REQUEST or CANCEL, as a Content-Type parameter,
            // as iMIP carries it.
            calendarTextPart.ContentType.Parameters.Add("method", calendarPart.Method);

            if (calendarPart.Content != null)
            {
                calendarTextPart.Content = new MimeContent(calendarPart.Content);
            }

            return calendarTextPart;
        }

        private MimePart CreateCalendarAttachmentPart(CalendarPart calendarPart)
        {
            // The attachment copy always has the fixed type application/ics, base64 encoding and
            // the name invite.ics.
            MimePart mimePart = new("application", "ics")
            {
                ContentTransferEncoding = ContentEncoding.Base64,
                FileName = "invite.ics"
            };
            // The charset is assigned even when it is null, unlike in CreateCalendarTextPart.
            mimePart.ContentType.CharsetEncoding = calendarPart.Charset;

            if (calendarPart.Content != null)
            {
                mimePart.Content = new MimeContent(calendarPart.Content);
            }

            return mimePart;
        }
    }
}

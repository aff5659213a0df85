using System;
using System.Collections.Generic;
using System.Linq;
using MailKit;
using MimeKit;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Makes the stored entities of a message from what MimeKit and MailKit read: the summary with its addresses from
    /// a parsed message, a part from a parsed entity or from a server's body structure.
    /// </summary>
    public static class BaseEntityFactory
    {
        /// <summary>
        /// The transfer encodings by MimeKit's <see cref="ContentEncoding"/> value (1 is 7bit).
        /// </summary>
        public static readonly string[] ContentTransferEncodings = { string.Empty, "7bit", "8bit", "binary", "base64", "quoted-printable", "x-uuencode" };

        public static MailMessageSummary CreateMailMessageSummary(Account account, MimeMessage mimeMessage, string[][] calendarContentTypes)
        {
            var date = mimeMessage.Date == DateTimeOffset.MinValue ? DateTime.UtcNow : mimeMessage.Date.UtcDateTime;
            var summary = new MailMessageSummary
            {
                Account = account,
                Subject = mimeMessage.Subject,
                MessageId = mimeMessage.MessageId,
                InReplyTo = mimeMessage.InReplyTo,
                References = string.Join(" ", mimeMessage.References),
                SenderCache = mimeMessage.From.ToString(),
                ToCache = mimeMessage.To.ToString(),
                UtcDate = date,
                UtcDeliveryDate = date,
                Importance = GetImportance(mimeMessage.Headers),
                AttachmentsCount = mimeMessage.Attachments.Count(),
            };

            foreach (var (list, type) in new[]
            {
                (mimeMessage.From, MailMessageSummaryAddressTypes.From),
                (mimeMessage.To, MailMessageSummaryAddressTypes.To),
                (mimeMessage.Cc, MailMessageSummaryAddressTypes.Cc),
                (mimeMessage.Bcc, MailMessageSummaryAddressTypes.Bcc),
                (mimeMessage.ReplyTo, MailMessageSummaryAddressTypes.ReplyTo),
            })
            {
                foreach (var mailbox in list.Mailboxes)
                {
                    summary.Addresses.Add(new MailMessageSummaryAddress { Address = mailbox.Address, Name = mailbox.Name, Type = type });
                }
            }

            if (mimeMessage.Sender != null)
            {
                summary.Addresses.Add(new MailMessageSummaryAddress { Address = mimeMessage.Sender.Address, Name = mimeMessage.Sender.Name, Type = MailMessageSummaryAddressTypes.Sender });
            }

            if (mimeMessage.BodyParts.Any(part => part.MatchAnyMimeType(calendarContentTypes)))
            {
                summary.ClientFlags |= ClientFlags.ContainsCalendar;
            }

            return summary;
        }

        public static MailMessagePart CreateMessagePart(MimeEntity mimeEntity)
        {
            var part = new MailMessagePart
            {
                ContentMediaType = mimeEntity.ContentType.MediaType,
                ContentMediaSubType = mimeEntity.ContentType.MediaSubtype,
                ContentCharset = mimeEntity.ContentType.Charset,
                ContentDisposition = mimeEntity.ContentDisposition?.Disposition,
                ContentId = mimeEntity.ContentId,
                ContentLocation = mimeEntity.ContentLocation?.ToString(),
                ContentTransferEncoding = mimeEntity.Headers[HeaderId.ContentTransferEncoding],
            };

            if (mimeEntity is MimePart mimePart)
            {
                part.FileName = mimePart.FileName;
                part.ContentMd5 = mimePart.ContentMd5;
            }

            return part;
        }

        public static MailMessagePart CreateMessagePart(BodyPart bodyPart)
        {
            var part = new MailMessagePart
            {
                PartName = bodyPart.PartSpecifier,
                ContentMediaType = bodyPart.ContentType.MediaType,
                ContentMediaSubType = bodyPart.ContentType.MediaSubtype,
                ContentCharset = bodyPart.ContentType.Charset,
            };

            if (bodyPart is BodyPartBasic basic)
            {
                part.ContentDisposition = basic.ContentDisposition?.Disposition;
                part.ContentId = basic.ContentId;
                part.ContentMd5 = basic.ContentMd5;
                part.ContentLocation = basic.ContentLocation?.ToString();
                part.ContentTransferEncoding = basic.ContentTransferEncoding;
                part.FileName = basic.FileName;
                part.ContentLength = basic.Octets;
            }

            return part;
        }

        /// <summary>
        /// From the Importance header, else from X-Priority (1 and 2 are high, 4 and 5 low); normal without either.
        /// </summary>
        public static MailImportance GetImportance(HeaderList headers)
        {
            var importance = headers?[HeaderId.Importance]?.Trim().ToLowerInvariant();
            if (importance == "high")
                return MailImportance.High;
            if (importance == "low")
                return MailImportance.Low;

            var priority = headers?[HeaderId.XPriority]?.Trim();
            if (!string.IsNullOrEmpty(priority))
            {
                if (priority[0] == '1' || priority[0] == '2')
                    return MailImportance.High;
                if (priority[0] == '4' || priority[0] == '5')
                    return MailImportance.Low;
            }

            return MailImportance.Normal;
        }

        /// <summary>
        /// Whether the entity's content type is one of the type and subtype pairs, compared without case.
        /// </summary>
        public static bool MatchAnyMimeType(this MimeEntity mimeEntity, IEnumerable<string[]> mimeTypes)
        {
            return mimeTypes.Any(type => mimeEntity.ContentType.IsMimeType(type[0], type[1]));
        }
    }
}

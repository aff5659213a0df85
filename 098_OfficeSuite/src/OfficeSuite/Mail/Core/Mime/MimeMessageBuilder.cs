/*
 * Produces a complete MimeMessage from separate address, header and body sources. Build copies
 * every address list, then writes Message-Id, In-Reply-To and References after converting each id
 * with SafeMessageId.ToAsciiId. It sets the subject and importance, appends the additional
 * headers, and finally attaches the body made by MimeBodyBuilder.
 */
using System;
using System.Collections.Generic;

using MimeKit;

namespace OfficeSuite.Mail.Core.Mime
{
    class MimeMessageBuilder : IMimeMessageBuilder
    {
        private readonly MimeBodyBuilder bodyBuilder;
        private readonly IMimeMessageData mimeMessageData;
        private readonly IMailBoxAddresses mailBoxAddresses;

        public MimeMessageBuilder(IMimeMessageData mimeMessageData, IMailBoxAddresses mailBoxAddresses, IMimeEntityData mimeEntityData)
        {
            this.bodyBuilder = new MimeBodyBuilder(mimeEntityData);
            this.mimeMessageData = mimeMessageData;
            this.mailBoxAddresses = mailBoxAddresses;
        }

        public MimeMessage Build()
        {
            MimeMessage mimeMessage = new MimeMessage();

            mimeMessage.Sender = mailBoxAddresses.Sender;
            mimeMessage.From.AddRange(mailBoxAddresses.From);
            mimeMessage.To.AddRange(mailBoxAddresses.To);
            mimeMessage.Cc.AddRange(mailBoxAddresses.Cc);
            mimeMessage.Bcc.AddRange(mailBoxAddresses.Bcc);
            mimeMessage.ReplyTo.AddRange((IEnumerable<InternetAddress>)mailBoxAddresses.ReplyTo);

            // An id that ToAsciiId turns into null is replaced by a generated one, so the message
            // always has a Message-Id. Replace writes the raw value inside angle brackets.
            string messageId = SafeMessageId.ToAsciiId(mimeMessageData.MessageId) ?? SafeMessageId.Generate();
            mimeMessage.Headers.Replace(HeaderId.MessageId, "<" + messageId + ">");

            mimeMessage.Subject = mimeMessageData?.Subject ?? string.Empty;
            string inReplyTo = SafeMessageId.ToAsciiId(mimeMessageData.InReplyTo);
            if (inReplyTo != null)
            {
                mimeMessage.Headers.Replace(HeaderId.InReplyTo, "<" + inReplyTo + ">");
            }

            // References that convert to null are skipped one by one rather than dropping the
            // whole list.
            if (mimeMessageData.References != null)
            {
                foreach (var r in mimeMessageData.References)
                {
                    string reference = SafeMessageId.ToAsciiId(r);
                    if (reference != null)
                    {
                        mimeMessage.References.Add(reference);
                    }
                }
            }

            mimeMessage.Importance = mimeMessageData.Importance;

            // Headers are added with Add, so a key that matches an existing header such as Subject
            // gives a second header rather than replacing it.
            foreach (var item in mimeMessageData.AdditionalHeaders)
            {
                mimeMessage.Headers.Add(item.Key, item.Value);
            }

            mimeMessage.Body = bodyBuilder.Build();

            return mimeMessage;
        }
    }
}

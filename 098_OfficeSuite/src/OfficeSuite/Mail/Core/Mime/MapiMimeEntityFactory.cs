/*
 * Turns a simple message description (subject, recipients, note text, file paths) into a MimeKit
 * message whose attachments are read from disk. CreateMimeMessage sets a fresh Message-Id, adds
 * one To mailbox per recipient and a plain-text body, then calls CreateMimeAttachment for each
 * file. CreateMimeAttachment takes the type and subtype from the file extension, builds an empty
 * entity through CreateAttachmentMimeEntity and fills it from the file.
 */
using System.Collections.Generic;
using System.IO;
using MimeKit;
using OfficeSuite.Mail.Common.Mapi;
using QuareFen.Utils;
using OfficeSuite.Framework;
using MimeKit.Encodings;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Core.Mime
{
    public class MapiMimeEntityFactory
    {
        /// <summary>
        /// Lookup of Content-Transfer-Encoding values by position; index 1, "7bit", is written on
        /// attached message/rfc822 parts.
        /// </summary>
        public static readonly string[] ContentTransferEncodings = new string[]
        {
            null,
            "7bit",
            "8bit",
            "binary",
            "base64",
            "quoted-printable",
            "x-uuencode"
        };

        public static MimeMessage CreateMimeMessage(MapiMessageInfo mapiMessage)
        {
            MimeMessage mimeMessage = new MimeMessage();

            mimeMessage.MessageId = SafeMessageId.Generate();
            mimeMessage.Subject = mapiMessage.Subject;

            foreach (var mapiRecipient in mapiMessage.Recipients)
            {
                mimeMessage.To?.Add(new MailboxAddress(mapiRecipient.Name, mapiRecipient.Address));
            }

            // When there are files, ToMessageBody wraps the text and the attachments in a
            // multipart/mixed, with the text first.
            BodyBuilder bodyBuilder = new BodyBuilder();
            bodyBuilder.TextBody = mapiMessage.NoteText;
            foreach (var mapiFile in mapiMessage.Files)
            {
                bodyBuilder.Attachments.Add(CreateMimeAttachment(mapiFile.FilePath));
            }

            mimeMessage.Body = bodyBuilder.ToMessageBody();

            return mimeMessage;
        }

        public static MimeEntity CreateMimeAttachment(string filePath)
        {
            FileInfo file = new FileInfo(filePath);
            // Key is passed on as the media type and Value as the subtype.
            KeyValuePair<string, string> contentType = MediaTypeUtils.GetMediaType(file.Extension);
            // The open stream becomes the attachment's content, so it is not disposed here unless
            // it is parsed into a nested message.
            Stream stream = File.OpenRead(file.FullName);
            
            MimeEntity entity = CreateAttachmentMimeEntity(contentType.Key, contentType.Value, file.Name);
            
            // Only message/rfc822 is parsed into the MessagePart's embedded message. Every other
            // type gets the open stream with ContentEncoding.Default, which marks the bytes as not
            // yet encoded, so they are base64-encoded when the message is written.
            if (entity.ContentType.MediaType == "message" && entity.ContentType.MediaSubtype == "rfc822")
            {
                using (stream)
                {
                    (entity as MessagePart).Message = MimeMessage.Load(stream);
                }
            }
            else
            {
                (entity as MimePart).Content = new MimeContent(stream, ContentEncoding.Default);
            }
            return entity;
        }

        private static MimeEntity CreateAttachmentMimeEntity(string mimeType, string mimeSubType, string fileName, string contentId = null)
        {
            MimeEntity entity;

            // Anything other than exactly message/rfc822, such as message/partial, becomes a
            // base64 MimePart.
            if (mimeType != "message" || mimeSubType != "rfc822")
            {
                MimePart mimePart = new MimePart(mimeType, mimeSubType)
                {
                    ContentDisposition = new ContentDisposition("attachment"),
                    ContentTransferEncoding = ContentEncoding.Base64,
                    ContentId = contentId,
                    FileName = fileName
                };

                // Any filename or name parameter set through FileName is removed and added again
                // with RFC 2231 encoding, so non-ASCII names are written encoded. Removing first
                // keeps each parameter from appearing twice.
                Parameter parameter = new Parameter("filename", fileName);
                parameter.EncodingMethod = ParameterEncodingMethod.Rfc2231;
                mimePart.ContentDisposition.Parameters.Remove("filename");
                mimePart.ContentDisposition.Parameters.Add(parameter);

                Parameter parameter2 = new Parameter("name", fileName);
                parameter2.EncodingMethod = ParameterEncodingMethod.Rfc2231;
                mimePart.ContentType.Parameters.Remove("name");
                mimePart.ContentType.Parameters.Add(parameter2);

                entity = mimePart;
            }
            else
            {
                MessagePart messagePart = new MessagePart(mimeSubType)
                {
                    ContentDisposition = new ContentDisposition("attachment")
                    {
                        FileName = fileName
                    }
                };
                // RFC 2046 allows only 7bit, 8bit or binary on message/rfc822; the parts of the
                // embedded message carry their own encodings.
                messagePart.Headers.Add(HeaderId.ContentTransferEncoding, ContentTransferEncodings[1]);

                entity = messagePart;
            }

            return entity;
        }
    }
}

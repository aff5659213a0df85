/*
 * Builds a MimeKit message from a MapiMessageInfo: subject, recipients and a plain text body, plus
 * one attachment entity per file. Each file's extension is mapped to a media type. Files of type
 * message/rfc822 are parsed into a nested MessagePart, while all other types become base64
 * MimeParts whose file names use RFC 2047 encoding. A fresh message ID is generated on each call.
 */
using System.IO;
using MimeKit;
using OfficeSuite.Framework.MimeTypes;

namespace GalreRex.Mail.Mapi
{
    public class MapiMimeEntityFactory
    {
        public static MimeMessage CreateMimeMessage(MapiMessageInfo mapiMessage)
        {
            var message = new MimeMessage();
            message.MessageId = MimeKit.Utils.MimeUtils.GenerateMessageId();
            message.Subject = mapiMessage.Subject;

            // Recipients and Files must be non-null, which the converter's lists satisfy. Every
            // recipient goes into To, as MapiRecipientInfo carries no recipient class.
            foreach (var recipient in mapiMessage.Recipients)
            {
                message.To.Add(new MailboxAddress(recipient.Name, recipient.Address));
            }

            var textBodyPart = new BodyBuilder();
            textBodyPart.TextBody = mapiMessage.Note;

            foreach (var file in mapiMessage.Files)
            {
                textBodyPart.Attachments.Add(CreateMimeAttachment(file));
            }

            // When attachments are present, ToMessageBody wraps the text part and the attachments
            // in a multipart/mixed body.
            message.Body = textBodyPart.ToMessageBody();

            return message;
        }
        
        /// <summary>
        /// The opened stream is not disposed here, unless it is parsed into a nested message; the
        /// attachment content reads from it when the message is written.
        /// </summary>
        private static MimeEntity CreateMimeAttachment(MapiFileInfo mapiFile)
        {
            var fileInfo = new FileInfo(mapiFile.FilePath);

            // FileInfo.Extension includes the leading dot; the returned pair holds the media type
            // in Key and the subtype in Value.
            var mediaTypesExtension = MediaTypeUtils.GetMediaType(fileInfo.Extension);
            var stream = File.OpenRead(fileInfo.FullName);
            var mimeType = mediaTypesExtension.Key;
            var mimeSubType = mediaTypesExtension.Value;

            var mimeAttachment = CreateAttachmentMimeEntity(mimeType, mimeSubType, fileInfo.Name, null);

            // Repeats the type test of CreateAttachmentMimeEntity, so each cast below matches the
            // concrete class that method returned.
            if (mimeAttachment.ContentType.MediaType != "message" || mimeAttachment.ContentType.MediaSubtype != "rfc822")
            {
                (mimeAttachment as MimePart).Content = new MimeContent(stream);
            }
            else
            {
                using (stream)
                {
                    (mimeAttachment as MessagePart).Message = MimeMessage.Load(stream);
                }
            }

            return mimeAttachment;
        }
        
        private static MimeEntity CreateAttachmentMimeEntity(
            string mimeType, 
            string mimeSubType, 
            string fileName,
            string contentId = null
        )
        {
            MimeEntity mimeEntity;

            // Any type other than exactly message/rfc822 takes this branch, for example text/plain
            // or message/delivery-status.
            if (mimeType != "message" || mimeSubType != "rfc822")
            {
                var mimePart = new MimePart(mimeType, mimeSubType)
                {
                    ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                    ContentTransferEncoding = ContentEncoding.Base64,
                    ContentId = contentId,
                    FileName = fileName,
                };

                mimeEntity = mimePart;

                // The filename and name parameters are removed and added again with RFC 2047
                // encoding, replacing the ones MimeKit created from FileName, so a non-ASCII name
                // is written as an encoded word.
                var contentDispositionFileNameParameter = new Parameter("filename", fileName);
                contentDispositionFileNameParameter.EncodingMethod = ParameterEncodingMethod.Rfc2047;

                mimeEntity.ContentDisposition.Parameters.Remove("filename");
                mimeEntity.ContentDisposition.Parameters.Add(contentDispositionFileNameParameter);

                var contentTypeNameParameter = new Parameter("name", fileName);
                contentTypeNameParameter.EncodingMethod = ParameterEncodingMethod.Rfc2047;

                mimeEntity.ContentType.Parameters.Remove("name");
                mimeEntity.ContentType.Parameters.Add(contentTypeNameParameter);
            }
            else
            {
                var messagePart = new MessagePart(mimeSubType)
                {
                    ContentDisposition = new ContentDisposition(ContentDisposition.Attachment)
                    {
                        FileName = fileName
                    }
                };

                mimeEntity = messagePart;

                // Index (int)ContentEncoding.SevenBit picks "7bit" from the table below, and the
                // header is added directly to the nested message part.
                mimeEntity.Headers.Add(HeaderId.ContentTransferEncoding, ContentTransferEncodings[(int)ContentEncoding.SevenBit]);
            }

            return mimeEntity;
        }

        /// <summary>
        /// Indexed by the integer value of ContentEncoding, so the entries must follow that enum's
        /// order; Default maps to null.
        /// </summary>
        public static readonly string[] ContentTransferEncodings = new[]
        {
            null,           // ContentEncoding.Default
            "7bit",         // ContentEncoding.SevenBit
            "8bit",         // ContentEncoding.EightBit
            "binary",       // ContentEncoding.Binary,
            "base64",       // ContentEncoding.Base64
            "quoted-printable",     // ContentEncoding.QuotedPrintable
            "x-uuencode"  // ContentEncoding.UUEncode
        };
    }
}

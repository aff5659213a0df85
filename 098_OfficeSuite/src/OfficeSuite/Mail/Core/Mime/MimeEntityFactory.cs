/*
 * Creates empty MIME entities for attachments and inline content, which the caller then fills with
 * content. CreateAttachmentMimeEntity builds a MessagePart for message/rfc822. For any other type
 * it builds a MimePart with a chosen transfer encoding (base64 by default) and RFC 2231-encoded
 * file name parameters. CreateInlineContentMimePart builds an inline base64 MimePart that always
 * has a Content-Id.
 */
using System.Collections.Generic;

using MimeKit;

using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Core.Mime
{
    public static class MimeEntityFactory
    {
        public static MimeEntity CreateAttachmentMimeEntity(string mimeType, string mimeSubType, string fileName,
                                                            string contentEncoding = "base64", string contentId = null)
        {
            MimeEntity entity;

            if (mimeType != "message" || mimeSubType != "rfc822")
            {
                MimePart mimePart = new MimePart(mimeType, mimeSubType)
                {
                    ContentDisposition = new ContentDisposition(MailMessagePartTypes.Attachment.GetDescription()),
                    ContentTransferEncoding = ContentTransferEncoding.FromString(contentEncoding),
                    ContentId = contentId,
                    FileName = fileName
                };

                // Only a non-null fileName is added again as RFC 2231-encoded filename and name
                // parameters. These replace any set through FileName, so neither parameter appears
                // twice.
                if (fileName != null)
                {
                    Parameter parameter = new Parameter("filename", fileName);
                    parameter.EncodingMethod = ParameterEncodingMethod.Rfc2231;
                    mimePart.ContentDisposition.Parameters.Remove("filename");
                    mimePart.ContentDisposition.Parameters.Add(parameter);

                    Parameter parameter2 = new Parameter("name", fileName);
                    parameter2.EncodingMethod = ParameterEncodingMethod.Rfc2231;
                    mimePart.ContentType.Parameters.Remove("name");
                    mimePart.ContentType.Parameters.Add(parameter2);
                }

                entity = mimePart;
            }
            else
            {
                MessagePart messagePart = new MessagePart(mimeSubType)
                {
                    ContentDisposition = new ContentDisposition(MailMessagePartTypes.Attachment.GetDescription())
                    {
                        FileName = fileName
                    }
                };
                // Writes the value at position 1 of the shared table; the caller's contentEncoding
                // is not used in this branch.
                messagePart.Headers.Add(HeaderId.ContentTransferEncoding, BaseEntityFactory.ContentTransferEncodings[1]);

                entity = messagePart;
            }

            return entity;
        }

        /// <summary>
        /// When contentId is null a new id is generated, so HTML can always refer to the part by
        /// its Content-Id.
        /// </summary>
        public static MimePart CreateInlineContentMimePart(string mimeType, string mimeSubType, string contentId, string fileName = null)
        {
            return new MimePart(mimeType, mimeSubType)
            {
                ContentDisposition = new ContentDisposition(MailMessagePartTypes.Inline.GetDescription()),
                ContentTransferEncoding = ContentEncoding.Base64,
                ContentId = contentId ?? SafeMessageId.Generate(),
                FileName = fileName
            };
        }
    }
}

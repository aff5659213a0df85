/*
 * Turns a stored part header and body into decoded bytes, encodes MimeKit entities into buffered
 * or stream-based content, and decodes one stream into another.
 */
using System.IO;
using MimeKit;

namespace OfficeSuite.Mail.Core
{
    public interface IMailMessageContentDecoder
    {
        byte[] GetDecodedContent(
            Mail.Storage.Entities.MailMessagePartHeader header,
            Mail.Storage.Entities.MailMessagePartBody body);

        EncodedMessagePartContent Encode(MimeEntity mimeEntity);

        EncodedMessagePartContentStream EncodeOptimized(MimeEntity mimeEntity);

        void DecodeStream(Stream inputStream, Stream outputStream);
    }
}

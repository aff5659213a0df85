/*
 * Turns stored MIME header and body bytes back into decoded content, and encodes MimeKit entities
 * into separate header and body bytes for storage. GetDecodedContent joins header then body into
 * one stream, parses it as a single entity, and hands it to WriteContentToStream. That method
 * writes an embedded message in full, writes a multipart with its boundaries, and strips the
 * transfer encoding from a leaf part. DecodeStream does the same for a stream the caller supplies.
 * Encode keeps the header and body bytes in memory, while EncodeOptimized writes them to files
 * under the user temp directory and returns read streams on those files.
 */
using MailKit;
using MimeKit;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Configuration;
using System;
using System.IO;
using System.Threading;

namespace OfficeSuite.Mail.Core
{
    internal class MailMessageContentDecoder : IMailMessageContentDecoder
    {
        private readonly ILogger logger;
        private readonly IGlobalSettings settings;

        public MailMessageContentDecoder(ILogger logger, IGlobalSettings settings)
        {
            this.logger = logger;
            this.settings = settings;
        }

        public byte[] GetDecodedContent(MailMessagePartHeader header, MailMessagePartBody body)
        {
            MimeKit.MimeEntity mimeEntity = ParseEntity(header, body);
            using (MemoryStream mailMessageContentStream = GetContentStream(mimeEntity))
            {
                return mailMessageContentStream.ToArray();
            }
        }

        private MimeKit.MimeEntity ParseEntity(MailMessagePartHeader header, MailMessagePartBody body)
        {
            // The capacity is only an initial size hint: the header length when header content
            // exists, otherwise the body length, otherwise 0. The stream grows as both parts are
            // copied in, so a 200-byte header with a 5000-byte body starts at 200 and expands.
            MemoryStream memoryStream = new MemoryStream(header?.Content?.Length ?? body?.Content?.Length ?? 0);
            if (header != null)
            {
                using (MemoryStream headerStream = new MemoryStream(header.Content))
                {
                    headerStream.CopyTo(memoryStream);
                }
            }

            if (body != null)
            {
                using (MemoryStream bodyStream = new MemoryStream(body.Content))
                {
                    bodyStream.CopyTo(memoryStream);
                }
            }

            // Rewinding is required because the copies leave the position at the end, and the
            // parser would otherwise read nothing.
            memoryStream.Position = 0;

            // With persistent set to true, MimeKit may keep the parsed content as references into
            // memoryStream instead of copying it, so that stream has to stay readable while the
            // entity is used.
            var parser = new MimeParser(ParserOptions.Default, memoryStream, persistent: true);
            return parser.ParseEntity(CancellationToken.None);
        }

        public void DecodeStream(Stream inputStream, Stream outputStream)
        {
            // The input must be seekable, and parsing always starts from its beginning regardless
            // of the caller's position.
            inputStream.Position = 0;
            var parser = new MimeParser(ParserOptions.Default, inputStream, persistent: true);
            var entity = parser.ParseEntity(CancellationToken.None);
            WriteContentToStream(entity, outputStream);
        }

        private MemoryStream GetContentStream(MimeKit.MimeEntity mimeEntity)
        {
            var mailMessageContentStream = new MemoryStream();
            WriteContentToStream(mimeEntity, mailMessageContentStream);
            mailMessageContentStream.Position = 0;
            return mailMessageContentStream;
        }

        private void WriteContentToStream(MimeKit.MimeEntity mimeEntity, Stream outputStream)
        {
            if (mimeEntity is MessagePart)
            {
                (mimeEntity as MessagePart).Message.WriteTo(outputStream);
                return;
            }

            if (mimeEntity is Multipart)
            {
                (mimeEntity as Multipart).WriteTo(outputStream);
                return;
            }

            // A leaf part whose Content is null writes nothing to the output.
            var mimePart = mimeEntity as MimePart;
            if (mimePart.Content != null)
            {
                // DecodeTo removes the content transfer encoding, such as base64 or
                // quoted-printable, and writes the raw bytes.
                mimePart.Content.DecodeTo(outputStream);
            }
        }

        public EncodedMessagePartContent Encode(MimeKit.MimeEntity mimeEntity)
        {
            EncodedMessagePartContent content = new EncodedMessagePartContent();

            // write the complete headers of the mime entity to a byte array.
            using (MemoryStream headerStream = new MemoryStream())
            {
                // encode the headers by writing them to an output stream.
                mimeEntity.Headers.WriteTo(headerStream);
                // The position is reset so the reader starts at the first header byte, and the
                // stream length gives the exact number of bytes to read.
                headerStream.Position = 0;

                using BinaryReader br = new BinaryReader(headerStream);

                content.Header = br.ReadBytes((int)headerStream.Length);
            }

            // Body stays unset when the media type is missing or equals "multipart" in any letter
            // case, so a multipart entity is stored as headers only.
            if (!string.IsNullOrEmpty(mimeEntity.ContentType?.MediaType))
            {
                // write content that is not multipart.
                if (string.Compare(mimeEntity.ContentType?.MediaType, "multipart", true) != 0)
                {
                    // write the encoded content of the mime entity to a byte array. The complete mailmessage part content is made of the header + the body.
                    using (MemoryStream contentStream = new MemoryStream())
                    {
                        // The true argument is MimeKit's contentOnly flag, so only the encoded
                        // content is written and the headers, already captured above, are not
                        // repeated.
                        mimeEntity.WriteTo(contentStream, true);
                        contentStream.Position = 0;

                        using BinaryReader br = new BinaryReader(contentStream);

                        content.Body = br.ReadBytes((int)contentStream.Length);
                    }
                }
            }

            return content;
        }

        public EncodedMessagePartContentStream EncodeOptimized(MimeEntity mimeEntity)
        {
            EncodedMessagePartContentStream result = new EncodedMessagePartContentStream();

            // A fresh GUID in each file name keeps concurrent calls from overwriting each other's
            // files, and the "-header" and "-body" suffixes tell the two files apart.
            string headerFilePath = $"{settings.UserTempDir}\\{Guid.NewGuid()}-header";
            using (var headerStream = new FileStream(headerFilePath, FileMode.Create))
            {
                mimeEntity.Headers.WriteTo(headerStream);
            }

            // The write stream is closed before the file is reopened read-only. The returned
            // stream belongs to the caller, and the file is not deleted in this method.
            result.HeaderStream = File.OpenRead(headerFilePath);

            if (!string.IsNullOrEmpty(mimeEntity.ContentType?.MediaType))
            {
                // write content that is not multipart.
                if (string.Compare(mimeEntity.ContentType?.MediaType, "multipart", true) != 0)
                {
                    string bodyFilePath = $"{settings.UserTempDir}\\{Guid.NewGuid()}-body";
                    using (var bodyStream = new FileStream(bodyFilePath, FileMode.Create))
                    {
                        mimeEntity.WriteTo(bodyStream, true);
                    }

                    result.BodyStream = File.OpenRead(bodyFilePath);
                }
            }

            return result;
        }
    }
}

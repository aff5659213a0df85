using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Stores downloaded messages in the account's store: each summary with its addresses and parts, and the parts
    /// of a stored message with their encoded headers and bodies; and writes a stored message out as MIME again.
    /// </summary>
    public class MailMessageUtils
    {
        private readonly IMailAccountDbContext mailAccountDbContext;
        private readonly IMailAccountPartContentDbContext mailAccountPartContentDbContext;
        private readonly MimeMessageUtils mimeMessageUtils;

        public MailMessageUtils(IMailAccountDbContext mailAccountDbContext, IMailAccountPartContentDbContext mailAccountPartContentDbContext, MimeMessageUtils mimeMessageUtils)
        {
            this.mailAccountDbContext = mailAccountDbContext;
            this.mailAccountPartContentDbContext = mailAccountPartContentDbContext;
            this.mimeMessageUtils = mimeMessageUtils;
        }

        /// <summary>
        /// The stored message rebuilt from its parts' headers and bodies, in a temporary .eml file that the caller
        /// deletes.
        /// </summary>
        public string WriteToFile(ulong messageId)
        {
            var filePath = Path.GetTempFileName();
            using (var file = File.Create(filePath))
            {
                WriteMimeMessage(messageId, file);
            }

            return filePath;
        }

        /// <summary>
        /// The stored message rebuilt as MIME, from the start of the stream.
        /// </summary>
        public Stream BuildMimeMessageStream(ulong messageId)
        {
            var stream = new MemoryStream();
            WriteMimeMessage(messageId, stream);
            stream.Position = 0;
            return stream;
        }

        private void WriteMimeMessage(ulong messageId, Stream output)
        {
            var mappings = new List<MessagePartToStreamMapping>();
            try
            {
                foreach (var part in mailAccountDbContext.MailMessageParts.Find(MailMessagePartColumn.SummaryId, messageId))
                {
                    mappings.Add(new MessagePartToStreamMapping(part,
                        ReadContent(mailAccountPartContentDbContext.MailMessagePartHeader.OpenReadOnlyStream, part.Id),
                        ReadContent(mailAccountPartContentDbContext.MailMessagePartBody.OpenReadOnlyStream, part.Id)));
                }

                // The message reads its contents from the mappings' streams, so it is written before they close.
                mimeMessageUtils.BuildMimeMessage(mappings).WriteTo(output);
            }
            finally
            {
                mappings.ForEach(mapping => mapping.Dispose());
            }
        }

        /// <summary>
        /// The encoded headers and bodies of parts already stored with their message go to the part-content store.
        /// </summary>
        public void SaveMessagePartContents(IReadOnlyList<MailMessagePart> messageParts, MailMessageSummary summary)
        {
            using var transaction = mailAccountPartContentDbContext.BeginTransaction();
            foreach (var part in messageParts)
            {
                var header = part.Header?.Content;
                var body = part.Body?.Content;
                if (header == null && body == null)
                {
                    continue;
                }

                mailAccountPartContentDbContext.MailMessagePartHeader.DeleteByPartId(part.Id);
                mailAccountPartContentDbContext.MailMessagePartBody.DeleteByPartId(part.Id);
                mailAccountPartContentDbContext.MailMessagePartHeader.InsertZeroBlob(part.Id, header?.Length);
                mailAccountPartContentDbContext.MailMessagePartBody.InsertZeroBlob(part.Id, body?.Length);
                if (header != null)
                {
                    mailAccountPartContentDbContext.MailMessagePartHeader.OpenWriteableStream(part.Id, stream => stream.Write(header, 0, header.Length));
                }

                if (body != null)
                {
                    mailAccountPartContentDbContext.MailMessagePartBody.OpenWriteableStream(part.Id, stream => stream.Write(body, 0, body.Length));
                }
            }

            transaction.Commit();
        }

        /// <summary>
        /// A copy of the stored content, or null where the part has none.
        /// </summary>
        private static Stream ReadContent(Action<object, Action<BlobStream>> openReadOnlyStream, ulong messagePartId)
        {
            MemoryStream content = null;
            openReadOnlyStream(messagePartId, blob =>
            {
                content = new MemoryStream();
                blob.CopyTo(content);
                content.Position = 0;
            });
            return content;
        }

        /// <summary>
        /// All the messages in one transaction; cancellation is checked between messages, before anything is committed.
        /// </summary>
        public void SaveCacheMessagesWithAddressesAndParts(IEnumerable<MailMessageSummary> cacheMessages, CancellationToken cancellationToken = default)
        {
            using var transaction = mailAccountDbContext.BeginTransaction();
            foreach (var summary in cacheMessages)
            {
                cancellationToken.ThrowIfCancellationRequested();
                mailAccountDbContext.MailMessageSummaries.Insert(summary);

                foreach (var address in summary.Addresses)
                {
                    address.SummaryId = summary.Id;
                    mailAccountDbContext.MailMessageAddresses.Insert(address);
                }

                foreach (var part in summary.MessageParts)
                {
                    part.SummaryId = summary.Id;
                    mailAccountDbContext.MailMessageParts.Insert(part);
                }
            }

            transaction.Commit();
        }

        /// <summary>
        /// Rebuilt messages: each summary is updated and its stored addresses and parts give way to the ones it holds now,
        /// all in one transaction.
        /// </summary>
        public void UpdateCacheMessagesWithAddressesAndParts(IEnumerable<MailMessageSummary> cacheMessages, CancellationToken cancellationToken = default)
        {
            using var transaction = mailAccountDbContext.BeginTransaction();
            foreach (var summary in cacheMessages)
            {
                cancellationToken.ThrowIfCancellationRequested();
                mailAccountDbContext.MailMessageSummaries.Update(summary);
                mailAccountDbContext.MailMessageAddresses.Delete(mailAccountDbContext.MailMessageAddresses.Find(MailMessageSummaryAddressColumn.SummaryId, summary.Id));
                mailAccountDbContext.MailMessageParts.Delete(mailAccountDbContext.MailMessageParts.Find(MailMessagePartColumn.SummaryId, summary.Id));

                foreach (var address in summary.Addresses)
                {
                    address.SummaryId = summary.Id;
                    mailAccountDbContext.MailMessageAddresses.Insert(address);
                }

                foreach (var part in summary.MessageParts)
                {
                    part.SummaryId = summary.Id;
                    mailAccountDbContext.MailMessageParts.Insert(part);
                }
            }

            transaction.Commit();
        }

        /// <summary>
        /// The parts become the message's; a part whose header or body was read is stored with them.
        /// </summary>
        public void SaveMessageParts(IEnumerable<MailMessagePartMetadata> messageParts, MailMessageSummary summary)
        {
            using var transaction = mailAccountDbContext.BeginTransaction();
            foreach (var metadata in messageParts)
            {
                var part = metadata.MessagePart;
                part.SummaryId = summary.Id;
                if (part.Header?.Content == null && part.Body?.Content == null)
                {
                    mailAccountDbContext.MailMessageParts.Insert(part);
                    continue;
                }

                using var header = new MemoryStream(part.Header?.Content ?? new byte[0]);
                using var body = part.Body?.Content == null ? null : new MemoryStream(part.Body.Content);
                mailAccountDbContext.SavePartWithBodyAndHeader(part, header, body);
            }

            transaction.Commit();
        }
    }
}

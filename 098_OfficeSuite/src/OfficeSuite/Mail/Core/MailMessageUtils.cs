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
            var mappings = new List<MessagePartToStreamMapping>();
            try
            {
                foreach (var part in mailAccountDbContext.MailMessageParts.Find(MailMessagePartColumn.SummaryId, messageId))
                {
                    mappings.Add(new MessagePartToStreamMapping(part,
                        ReadContent(mailAccountPartContentDbContext.MailMessagePartHeader.OpenReadOnlyStream, part.Id),
                        ReadContent(mailAccountPartContentDbContext.MailMessagePartBody.OpenReadOnlyStream, part.Id)));
                }

                var filePath = Path.GetTempFileName();
                // The message reads its contents from the mappings' streams, so it is written before they close.
                mimeMessageUtils.BuildMimeMessage(mappings).WriteTo(filePath);
                return filePath;
            }
            finally
            {
                mappings.ForEach(mapping => mapping.Dispose());
            }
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

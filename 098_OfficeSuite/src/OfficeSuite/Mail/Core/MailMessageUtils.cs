using System.Collections.Generic;
using System.IO;
using System.Threading;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Stores downloaded messages in the account's store: each summary with its addresses and parts, and the parts
    /// of a stored message with their encoded headers and bodies.
    /// </summary>
    public class MailMessageUtils
    {
        private readonly IMailAccountDbContext mailAccountDbContext;

        public MailMessageUtils(IMailAccountDbContext mailAccountDbContext)
        {
            this.mailAccountDbContext = mailAccountDbContext;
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

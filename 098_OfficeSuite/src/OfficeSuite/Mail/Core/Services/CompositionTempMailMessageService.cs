/*
 * Rewrites a stored message from what the user composed, finding it by the Id and account in
 * accountMessage. SaveAsync runs the work on a pool task. It replaces the summary fields and the
 * stored address rows, saves group metadata and rebuilds the display caches. It then re-encodes
 * the first text part's body, and finally reloads the message with its parts so the top-level
 * header part can be edited through MimeKit and written back. Both encoding helpers get
 * file-backed streams from the content decoder, and they always dispose those streams and delete
 * the files afterwards.
 */
using MimeKit;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Constants;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core.Services
{
    /// <summary>
    /// Class CompositionTempMailMessageService.
    /// Implements the <see cref="OfficeSuite.Mail.Core.Services.CompositionMailMessageService" />
    /// </summary>
    /// <seealso cref="OfficeSuite.Mail.Core.Services.CompositionMailMessageService" />
    internal class CompositionTempMailMessageService : CompositionMailMessageService
    {
        private readonly ILogger logger;
        /// <summary>
        /// Supplies both the account used to look up the IMailAccount and the Id of the stored
        /// message being rewritten, cast to ulong wherever storage is queried.
        /// </summary>
        private readonly AccountItem accountMessage;
        private readonly IApplication application;
        private readonly IMailMessageContentDecoder mailMessageContentDecoder;
        private readonly IMailGroupExpander mailGroupExpander;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositionTempMailMessageService"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="accountMessage">The account message.</param>
        /// <param name="application">The application.</param>
        /// <param name="mailMessageContentDecoder">The mail message content decoder.</param>
        public CompositionTempMailMessageService(ILogger logger, AccountItem accountMessage, IApplication application, IMailMessageContentDecoder mailMessageContentDecoder, IMailGroupExpander mailGroupExpander)
        {
            this.logger = logger;
            this.accountMessage = accountMessage;
            this.application = application;
            this.mailMessageContentDecoder = mailMessageContentDecoder;
            this.mailGroupExpander = mailGroupExpander;
        }

        /// <summary>
        /// Saves the asynchronous.
        /// </summary>
        /// <param name="compositionMailMessage">The composition mail message.</param>
        /// <returns>The new message.</returns>
        public override async Task<SaveCompositionMailMessageResult> SaveAsync(ICompositionMailMessage compositionMailMessage)
        {
            // Declared outside the lambda and captured by it; it stays null when the account or
            // the message cannot be found.
            MailMessageSummary tempMessage = null;
            var mailAccount = application.GetAccount<IMailAccount>(accountMessage.Account);
            // The wrapped bool is false when the account or message is missing, and true once
            // every step inside has finished without throwing.
            var result = new SaveCompositionMailMessageResult(await Task.Run(async () =>
            {
                var isSuccessfullyUpdated = false;

                if (mailAccount != null)
                {
                    tempMessage = mailAccount.MailMessages.GetWithAddresses((ulong)accountMessage.Id);
                }

                if (tempMessage != null)
                {
                    // One value is taken for both dates, so UtcDate and UtcDeliveryDate always
                    // match on a save.
                    DateTime now = DateTime.UtcNow.FloorTicks(TimeSpan.TicksPerSecond);

                    tempMessage.MessageId = compositionMailMessage.MessageId;
                    tempMessage.Subject = compositionMailMessage.Subject;
                    tempMessage.Importance = compositionMailMessage.Importance;
                    tempMessage.InReplyTo = compositionMailMessage.InReplyTo;
                    // Stored as a single string, for example the references <a@x> and <b@y> become
                    // "<a@x>|<b@y>"; an empty sequence gives an empty string.
                    tempMessage.References = String.Join("|", compositionMailMessage.References);

                    tempMessage.UtcDate = now;
                    tempMessage.UtcDeliveryDate = now;

                    // Stored rows are deleted before the in-memory list is cleared and refilled,
                    // so each save replaces the address set instead of appending duplicates to it.
                    mailAccount.MailMessages.DeleteMailAddresses(tempMessage.Id);
                    tempMessage.Addresses.Clear();

                    // The call order here sets the order of Addresses and therefore the order in
                    // which rows are inserted below.
                    AddAddressesToTempMessage(tempMessage, compositionMailMessage.From, MailMessageSummaryAddressTypes.From);
                    AddAddressesToTempMessage(tempMessage, compositionMailMessage.Sender, MailMessageSummaryAddressTypes.Sender);
                    AddAddressesToTempMessage(tempMessage, compositionMailMessage.To, MailMessageSummaryAddressTypes.To);
                    AddAddressesToTempMessage(tempMessage, compositionMailMessage.Cc, MailMessageSummaryAddressTypes.Cc);
                    AddAddressesToTempMessage(tempMessage, compositionMailMessage.Bcc, MailMessageSummaryAddressTypes.Bcc);
                    AddAddressesToTempMessage(tempMessage, compositionMailMessage.ReplyTo, MailMessageSummaryAddressTypes.ReplyTo);

                    foreach (var address in tempMessage.Addresses)
                    {
                        mailAccount.MailMessages.InsertMailAddress(tempMessage.Id, address);
                    }

                    // Groups are dropped from the flat address rows, so their structure is kept
                    // here as metadata keyed by the message Id.
                    var messageAddressGroupMetadata = new MailGroupMetadataBuilder().BuildGroupMetadatas(compositionMailMessage);
                    mailAccount.Metadata.SaveAddressGroupMetadatas(tempMessage.Id, messageAddressGroupMetadata);

                    // Uses the first plain From address just added; with no From addresses the
                    // cache becomes an empty string.
                    tempMessage.SenderCache = tempMessage.From?.FirstOrDefault()?.ToNameOrAddressString() ?? string.Empty;
                    // Built from the expanded To list, preferring a name over the address, so Ann
                    // <a@x> and a nameless b@y give "Ann", the separator, then "b@y".
                    tempMessage.ToCache = string.Join(
                        StringConstants.MailboxAddressSeparator,
                        mailGroupExpander.ExpandAddresses(compositionMailMessage.To)
                        .Select(a => !string.IsNullOrEmpty(a.Name) ? a.Name : a.Address));

                    // Persisted only after both caches are set, so the stored summary carries the
                    // new values.
                    mailAccount.MailMessages.UpdateSummary(tempMessage);

                    // Only the first part flagged as Text is rewritten; when there is none, the
                    // stored body is left as it was.
                    var messagePart = mailAccount.MessageParts
                        .GetMessageParts((ulong)accountMessage.Id)
                        .Where(p => p.Types.HasFlag(MailMessagePartTypes.Text))
                        .FirstOrDefault();

                    if (messagePart != null)
                    {
                        UpdatePartBody(messagePart, mailAccount, compositionMailMessage.Body);
                    }

                    // The message's own header takes the composition's addresses, subject and
                    // extra headers, so that the draft and the outbox copy made from the message's
                    // MIME carry what was composed. It reloads the message with its parts so that
                    // the stored header part can be found.
                    {
                        // The summary loaded earlier has no parts, so the message is fetched again
                        // with them.
                        var mailMessage = mailAccount.MailMessages.GetWithAddressesAndParts((ulong)accountMessage.Id);

                        if (mailMessage != null)
                        {
                            // The part with an empty PartName is the top-level part that holds the
                            // message's own header.
                            var messageHeaderPart = mailMessage.MessageParts.FirstOrDefault(p => p.PartName == string.Empty);
                            if (messageHeaderPart != null)
                            {
                                // Both streams stay open until the header has been re-encoded and
                                // stored, then they are disposed.
                                using (var stream = await mailAccount.MessageParts.GetHeaderStream(messageHeaderPart.Id))
                                using (var mimeMessage = MimeMessage.Load(stream))
                                {
                                    ApplyComposition(mimeMessage, compositionMailMessage);
                                    UpdatePartHeader(messageHeaderPart, mailAccount, mimeMessage);
                                }
                            }
                        }
                    }

                    // Set even when no text part or header part was found, since those steps are
                    // optional.
                    isSuccessfullyUpdated = true;
                }

                return isSuccessfullyUpdated;
            }), accountMessage);

            return result;
        }

        /// <summary>
        /// Group entries and group references are skipped, so only plain addresses become summary
        /// rows, each tagged with the given type and linked to the message through SummaryId.
        /// </summary>
        private void AddAddressesToTempMessage(MailMessageSummary message, IEnumerable<MailMessageAddress> addresses, MailMessageSummaryAddressTypes type)
        {
            var flattenedAddresses = addresses
                .Where(x => x is not MailMessageAddressGroupReference && x is not MailMessageAddressGroup);

            foreach (var address in flattenedAddresses)
            {
                var summaryAddress = new MailMessageSummaryAddress()
                {
                    Type = type,
                    Name = address.Name,
                    Address = address.Address,
                    SummaryId = message.Id
                };

                message.Addresses.Add(summaryAddress);
            }
        }

        /// <summary>
        /// Builds a fresh TextPart that copies the stored part's subtype, disposition, content id,
        /// transfer encoding and charset, so only the text changes; a null body is stored as empty
        /// text.
        /// </summary>
        private void UpdatePartBody(MailMessagePart messagePart, IMailAccount mailAccount, string body)
        {
            EncodedMessagePartContentStream encoded_part = null;
            try
            {
                var textPart = new TextPart(messagePart.ContentMediaSubType)
                {
                    ContentDisposition = messagePart.ContentDisposition != null ? new ContentDisposition(messagePart.ContentDisposition) : null,
                    ContentId = messagePart.ContentId,
                    ContentTransferEncoding = ContentTransferEncoding.FromString(messagePart.ContentTransferEncoding)
                };
                textPart.ContentType.Charset = messagePart.ContentCharset;
                textPart.Text = body ?? string.Empty;
                using (new PerformanceMonitor(logger, "EncodeOptimized PerfMonitor"))
                {
                    encoded_part = mailMessageContentDecoder.EncodeOptimized(textPart);
                }
                // Only the encoded body stream is written; the header stream produced alongside it
                // is just cleaned up.
                mailAccount.MessageParts.UpdatePartBody(messagePart, encoded_part.BodyStream);
            }
            finally
            {
                // Runs even when encoding or the update throws, so no temporary files are left
                // behind. Each stream is disposed before its file, found through the stream's
                // Name, is deleted, and a failed delete is ignored.
                if (encoded_part?.HeaderStream != null)
                {
                    var fileName = encoded_part.HeaderStream.Name;
                    encoded_part.HeaderStream.Dispose();
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch
                    {
                        //ignore
                    }
                }
                // Handled separately from the header stream, so either one may be missing without
                // skipping the other's cleanup.
                if (encoded_part?.BodyStream != null)
                {
                    var fileName = encoded_part.BodyStream.Name;
                    encoded_part.BodyStream.Dispose();
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch
                    {
                        //ignore
                    }
                }
            }
        }

        /// <summary>
        /// The header fields that the composition gives: its senders and recipients (groups
        /// expanded), its subject and its extra headers.
        /// </summary>
        private void ApplyComposition(MimeMessage mimeMessage, ICompositionMailMessage compositionMailMessage)
        {
            // Clears the list before filling it, so the header's previous addresses are replaced
            // rather than merged, and groups are expanded into their member mailboxes.
            void SetAddresses(InternetAddressList list, IEnumerable<MailMessageAddress> addresses)
            {
                list.Clear();
                list.AddRange(mailGroupExpander.ExpandAddresses(addresses).Select(a => new MailboxAddress(a.Name, a.Address)));
            }

            SetAddresses(mimeMessage.From, compositionMailMessage.From);
            SetAddresses(mimeMessage.To, compositionMailMessage.To);
            SetAddresses(mimeMessage.Cc, compositionMailMessage.Cc);
            SetAddresses(mimeMessage.Bcc, compositionMailMessage.Bcc);
            SetAddresses(mimeMessage.ReplyTo, compositionMailMessage.ReplyTo);
            // Only the first Sender address is used; with none, the Sender header is removed by
            // setting it to null.
            var sender = compositionMailMessage.Sender?.FirstOrDefault();
            mimeMessage.Sender = sender == null ? null : new MailboxAddress(sender.Name, sender.Address);
            // A null subject is written as an empty string.
            mimeMessage.Subject = compositionMailMessage.Subject ?? string.Empty;
            // The HeaderList indexer replaces an existing header with the same name or adds a new
            // one, so extra headers overwrite what the stored header held.
            foreach (var header in compositionMailMessage.AdditionalHeaders)
            {
                mimeMessage.Headers[header.Key] = header.Value;
            }
        }

        /// <summary>
        /// Walks the edited MIME message and re-encodes only its top-level entity, storing just the
        /// header stream; if the walk yields no top-level part, nothing is written.
        /// </summary>
        private void UpdatePartHeader(MailMessagePart messagePart, IMailAccount mailAccount, MimeMessage mimeMessage)
        {
            EncodedMessagePartContentStream encoded_part = null;

            try
            {
                var visitor = new MessagePartMimeVisitor();
                visitor.Visit(mimeMessage);
                var messageHeader = visitor.MessageParts.FirstOrDefault(p => p.MessagePart.PartName == string.Empty);
                if (messageHeader != null)
                {
                    using (new PerformanceMonitor(logger, "EncodeOptimized PerfMonitor"))
                    {
                        encoded_part = mailMessageContentDecoder.EncodeOptimized(messageHeader.MimeEntity);
                    }
                    mailAccount.MessageParts.UpdatePartHeader(messagePart, encoded_part.HeaderStream);
                }
            }
            finally
            {
                // Same cleanup as in UpdatePartBody: each stream is disposed and its file is
                // deleted, with delete failures ignored.
                if (encoded_part?.HeaderStream != null)
                {
                    var fileName = encoded_part.HeaderStream.Name;
                    encoded_part.HeaderStream.Dispose();
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch
                    {
                        //ignore
                    }
                }
                if (encoded_part?.BodyStream != null)
                {
                    var fileName = encoded_part.BodyStream.Name;
                    encoded_part.BodyStream.Dispose();
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch
                    {
                        //ignore
                    }
                }
            }
        }
    }
}

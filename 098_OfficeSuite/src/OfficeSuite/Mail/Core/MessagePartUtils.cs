/*
 * Turns a parsed MIME message into storable message parts and writes them to either the account
 * database or the temp database. CreateMessagePartMetadatas walks the MIME tree with a visitor and
 * gives every part an encoded header and a body holder. The Save methods depend on both being
 * non-null. PopulateMissingAttachmentFileNames can run on the same metadata list to fill in
 * attachment names before saving. Saving links each part to a message id inside one transaction
 * and strips header and body from the returned parts.
 */
using MimeKit;
using OfficeSuite.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Storage.Interfaces;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Core
{
    public class MessagePartUtils
    {
        const string unnamedAttachmentTemplate = "unnamed_{0:000}";

        private readonly MailMessageContentDecoder mailMessageContentDecoder;
        private readonly IDbContextFactory<MailAccountDbContext> accountDbContextFactory;
        private readonly IDbContextFactory<TempDbContext> tempDbContextFactory;

        public MessagePartUtils(
            MailMessageContentDecoder mailMessageContentDecoder,
            IDbContextFactory<MailAccountDbContext> accountDbContextFactory,
            IDbContextFactory<TempDbContext> tempDbContextFactory)
        {
            this.mailMessageContentDecoder = mailMessageContentDecoder;
            this.accountDbContextFactory = accountDbContextFactory;
            this.tempDbContextFactory = tempDbContextFactory;
        }

        public IEnumerable<MailMessagePartMetadata> CreateMessagePartMetadatas(MimeMessage mimeMessage)
        {
            MessagePartMimeVisitor mimeVisitor = new MessagePartMimeVisitor();
            mimeVisitor.Visit(mimeMessage);
            IEnumerable<MailMessagePartMetadata> messagePartMetadatas = mimeVisitor.MessageParts;

            foreach (MailMessagePartMetadata part in messagePartMetadatas)
            {
                // Header content is always kept. Body content and ContentLength are set only when
                // DownloadBody is true; otherwise both stay null, but the Body object itself still
                // exists.
                EncodedMessagePartContent encodedContent = mailMessageContentDecoder.Encode(part.MimeEntity);
                part.MessagePart.Header = new MailMessagePartHeader()
                {
                    Content = encodedContent.Header
                };
                part.MessagePart.Body = new MailMessagePartBody
                {
                    Content = part.DownloadBody ? encodedContent.Body : null
                };
                part.MessagePart.ContentLength = part.DownloadBody ? encodedContent.Body.Length : (int?)null;
            }

            return messagePartMetadatas;
        }

        public List<MailMessagePart> SaveMessageParts(List<MailMessagePartMetadata> messagePartMetadata, int messageId)
        {
            // The returned parts are the same objects held by the metadata, so clearing Header and
            // Body below also clears them on the metadata.
            List<MailMessagePart> messageParts = messagePartMetadata.Select(m => m.MessagePart).ToList();
            using (var context = accountDbContextFactory.Create())
            {
                using (var transaction = context.BeginTransaction())
                {
                    foreach (MailMessagePart part in messageParts)
                    {
                        part.SummaryId = messageId;
                        // The part is inserted first because its Id is read right after to link
                        // the header and body rows.
                        context.MailMessageParts.Insert(part);

                        part.Header.PartId = part.Id;
                        context.MailMessagePartHeaders.Insert(part.Header);

                        part.Body.PartId = part.Id;
                        context.MailMessagePartBodies.Insert(part.Body);

                        // Once written, header and body are detached, so the returned parts carry
                        // no content.
                        part.Header = null;
                        part.Body = null;
                    }
                    // Commit runs once after the loop, so the whole set of parts is written in one
                    // transaction.
                    transaction.Commit();
                }

                return messageParts;
            }
        }

        /// <summary>
        /// Same steps as SaveMessageParts, against the temp database's part, header and body
        /// tables.
        /// </summary>
        public List<MailMessagePart> SaveMessagePartsToTemp(List<MailMessagePartMetadata> messagePartMetadata, int messageId)
        {
            List<MailMessagePart> messageParts = messagePartMetadata.Select(m => m.MessagePart).ToList();
            using (var context = tempDbContextFactory.Create())
            {
                using (var transaction = context.BeginTransaction())
                {
                    foreach (MailMessagePart part in messageParts)
                    {
                        part.SummaryId = messageId;
                        context.TempMailMessageParts.Insert(part);

                        part.Header.PartId = part.Id;
                        context.TempMailMessagePartHeaders.Insert(part.Header);

                        part.Body.PartId = part.Id;
                        context.TempMailMessagePartBodies.Insert(part.Body);

                        part.Header = null;
                        part.Body = null;
                    }
                    transaction.Commit();
                }

                return messageParts;
            }
        }

        public void PopulateMissingAttachmentFileNames(List<MailMessagePartMetadata> messagePartMetadata)
        {
            List<MailMessagePart> attachmentParts = messagePartMetadata.Select(m => m.MessagePart)
                .Where(p => p.Types.HasFlag(MailMessagePartTypes.Attachment) && String.IsNullOrEmpty(p.FileName))
                .ToList();

            // The counter moves only for non-meeting attachments, so unnamed, meeting, unnamed
            // become unnamed_001, Meeting.ics, unnamed_002. The 000 format pads to three digits,
            // and a thousandth gives unnamed_1000.
            int unnamedAttachment = 1;
            foreach (MailMessagePart part in attachmentParts)
            {
                if (!part.Types.HasFlag(MailMessagePartTypes.Meeting))
                {
                    part.FileName = string.Format(unnamedAttachmentTemplate, unnamedAttachment);
                    unnamedAttachment++;
                }
                else
                {
                    part.FileName = "Meeting.ics";
                }
            }
        }
    }
}

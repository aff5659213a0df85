/*
 * Creates, fills, reads and imports draft and temporary mail messages kept in the store reached
 * through TempDbContext. New, reply, forward, edit and prefilled drafts all start in the private
 * CreateMessage, which inserts the summary, its addresses and its parts with their header and body
 * rows. The reply and prefill paths then add addresses and a subject and write them back through a
 * second context. Part content is read back by chaining the stored header and body blobs into one
 * stream and decoding it into a file in the attachments cache or into a memory stream. Raw MIME
 * from an account part, a temp part or an .eml file is parsed with MimeKit and saved as a new temp
 * summary with its parts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MimeKit;
using MimeKit.Utils;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Mail.Core.Services
{
    public class TempDataService :
        ITempDataService
    {
        private readonly IMessageBodyProvider messageBodyProvider;
        private readonly ILogger logger;
        private readonly IMimeMessageBuilder mimeMessageBuilder;
        private readonly MessagePartUtils messagePartUtils;
        /// <summary>
        /// Every operation below opens its own context from this factory and disposes it before
        /// returning, so no open database state is kept between calls.
        /// </summary>
        private readonly IDbContextFactory<TempDbContext> tempDbContextFactory;
        private readonly IMailMessageContentDecoder mailMessageContentDecoder;
        private readonly IGlobalSettings settings;
        private readonly IFileUtils fileUtils;
        private readonly TempMessageUtils tempMessageUtils;

        public TempDataService(
            IMessageBodyProvider messageBodyProvider,
            ILogger logger,
            IMimeMessageBuilder mimeMessageBuilder,
            MessagePartUtils messagePartUtils,
            IDbContextFactory<TempDbContext> tempDbContextFactory,
            IMailMessageContentDecoder mailMessageContentDecoder,
            IGlobalSettings settings,
            IFileUtils fileUtils,
            TempMessageUtils tempMessageUtils
        )
        {
            this.messageBodyProvider = messageBodyProvider;
            this.logger = logger;
            this.mimeMessageBuilder = mimeMessageBuilder;
            this.messagePartUtils = messagePartUtils;
            this.tempDbContextFactory = tempDbContextFactory;
            this.mailMessageContentDecoder = mailMessageContentDecoder;
            this.settings = settings;
            this.fileUtils = fileUtils;
            this.tempMessageUtils = tempMessageUtils;
        }

        /// <summary>
        /// The returned Id is the one the temp store gives the summary when CreateMessage inserts
        /// it; the draft gets a fresh default body from the body provider.
        /// </summary>
        public int CreateNewMessage()
        {

            return CreateMessage(createNewBody: true).Id;
        }

        /// <summary>
        /// With createNewBody true, a MIME message is built from the summary and a body from the
        /// provider, and its parts replace the summary's part list. With false, only the given
        /// parts, or none, are stored. The summary is inserted at once and returned with its Id, so
        /// callers can edit it and then write it back with Update.
        /// </summary>
        private MailMessageSummary CreateMessage(
            bool createNewBody,
            string newBody = null,
            IEnumerable<MailMessagePartMetadata> attachmentMessagePartMetadatas = null)
        {
            var summary = new MailMessageSummary
            {
                Subject = string.Empty,
                FolderId = 0,
                MessageId = MimeUtils.GenerateMessageId(),
                Importance = MailImportance.Normal,
                UtcDate = System.DateTime.UtcNow,
                UtcDeliveryDate = System.DateTime.UtcNow
            };

            // Attachments are added before the MIME build so the builder sees them. When a new
            // body is built, the list is cleared and refilled from the built message, so
            // attachments remain only as the builder emitted them.
            if (attachmentMessagePartMetadatas != null)
            {
                foreach (var partMetadata in attachmentMessagePartMetadatas)
                {
                    summary.MessageParts.Add(partMetadata.MessagePart);
                }
            }

            if (createNewBody)
            {
                // A null newBody is passed to the provider as it is; CreateNewMessage relies on
                // that for its default body.
                var message = mimeMessageBuilder.CreateMimeMessage(summary, messageBodyProvider.GetNewMessageBody(newBody));
                summary.MessageParts.Clear();
                var parts = messagePartUtils.CreateMessagePartMetadatas(message).Select(m => m.MessagePart);
                foreach (var part in parts)
                {
                    summary.MessageParts.Add(part);
                }
            }

            // The order matters: the summary is inserted first because its Id is copied into every
            // address and part row. Parts are inserted before their header and body rows because
            // those rows use part.Id as PartId.
            using (var context = tempDbContextFactory.Create())
            {
                context.TempMailMessageSummaries.Insert(summary);

                // Nothing in this method adds addresses, so this loop stores only addresses the
                // summary already holds when it is created.
                foreach (var address in summary.Addresses)
                {
                    address.SummaryId = summary.Id;
                    context.TempMailMessageAddresses.Insert(address);
                }

                foreach (var part in summary.MessageParts)
                {
                    part.SummaryId = summary.Id;
                    context.TempMailMessageParts.Insert(part);
                }

                // Header and body content go to separate tables keyed by part Id;
                // SaveContentToFile and WriteContentToStream later stream them back by that same
                // Id and join them.
                foreach (var part in summary.MessageParts)
                {
                    var header = new MailMessagePartHeader
                    {
                        PartId = part.Id,
                        Content = part.Header.Content
                    };

                    context.TempMailMessagePartHeaders.Insert(header);

                    var body = new MailMessagePartBody
                    {
                        PartId = part.Id,
                        Content = part.Body.Content
                    };

                    context.TempMailMessagePartBodies.Insert(body);
                }
            }

            return summary;
        }

        /// <summary>
        /// The original comes from the account's own message store when an account is given, and
        /// otherwise from this temp store, such as an earlier draft. The new draft's Id is
        /// returned, or 0 when the original is not found.
        /// </summary>
        public int CreateReplyMessage(MailComposeType mailComposeType, int messageId, IMailAccount mailAccount)
        {
            MailMessageSummary originalMessageSummary = null;

            if (mailAccount != null)
            {
                originalMessageSummary = mailAccount.MailMessages.GetWithAddressesAndBodies(messageId);
            }
            else
            {
                originalMessageSummary = GetWithAddressesAndParts(messageId);
            }

            // A missing original creates no draft; 0 tells the caller that none was made.
            if (originalMessageSummary == null)
            {
                return 0;
            }

            // No body parts are generated. The draft row is inserted now with default values, and
            // the changes made below are saved by the Update at the end.
            var messageSummary = CreateMessage(false);

            messageSummary.CopyOf = originalMessageSummary.Id;

            // Forward is marked as a reply as well, so forwarded drafts also carry the original's
            // Message-ID in InReplyTo.
            if (mailComposeType == MailComposeType.Reply || mailComposeType == MailComposeType.ReplyAll || mailComposeType == MailComposeType.Forward)
            {
                messageSummary.InReplyTo = originalMessageSummary.MessageId;
                messageSummary.IsReply = true;
            }

            // With no account both values are empty, so the self filters below drop only empty
            // addresses, and the self-to-self case matches only empty From and To addresses.
            var displayName = mailAccount?.DisplayName ?? string.Empty;
            var accountMailAddress = mailAccount?.MailAddress ?? string.Empty;

            if (mailComposeType == MailComposeType.Reply || mailComposeType == MailComposeType.ReplyAll)
            {
                if (mailComposeType == MailComposeType.Reply)
                {
                    // A plain reply goes back to every From entry of the original, added as To
                    // recipients with their names kept.
                    foreach (var address in originalMessageSummary?.From ?? Enumerable.Empty<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress>())
                    {
                        messageSummary.Addresses.Add(new OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress { Type = MailMessageSummaryAddressTypes.To, Name = address.Name, Address = address.Address });
                    }
                }
                else
                if (mailComposeType == MailComposeType.ReplyAll)
                {
                    // Reply-all keeps every sender except the user's own address, so the user does
                    // not write to themselves.
                    foreach (var address in originalMessageSummary?.From?.Where(a => a.Address != accountMailAddress) ?? Enumerable.Empty<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress>())
                    {
                        messageSummary.Addresses.Add(new OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress { Type = MailMessageSummaryAddressTypes.To, Name = address.Name, Address = address.Address });
                    }
                    // This handles a message the user sent only to themselves. For example, with
                    // From me@x, To me@x and account me@x, every filter removes me@x, so it is
                    // added back here as the only To, using the account's display name.
                    if (originalMessageSummary != null && originalMessageSummary.From.Count() == 1 && originalMessageSummary != null && originalMessageSummary.To.Count() == 1)
                    {
                        if (new[] { originalMessageSummary?.From.First()?.Address, originalMessageSummary?.To.First()?.Address }.All(a => accountMailAddress == a))
                        {
                            var sender = originalMessageSummary?.From.First();
                            messageSummary.Addresses.Add(new OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress { Type = MailMessageSummaryAddressTypes.To, Name = displayName, Address = accountMailAddress });
                        }
                    }
                }
            }

            // Reply-all also keeps the original To list, minus the user, as To and the Cc list,
            // minus the user, as Cc. Bcc entries are not carried over.
            if (mailComposeType == MailComposeType.ReplyAll)
            {
                foreach (var address in originalMessageSummary?.To?.Where(a => a.Address != accountMailAddress) ?? Enumerable.Empty<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress>())
                {
                    messageSummary.Addresses.Add(new OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress { Type = MailMessageSummaryAddressTypes.To, Name = address.Name, Address = address.Address });
                }

                foreach (var address in originalMessageSummary?.Cc?.Where(a => a.Address != accountMailAddress) ?? Enumerable.Empty<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress>())
                {
                    messageSummary.Addresses.Add(new OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress { Type = MailMessageSummaryAddressTypes.Cc, Name = address.Name, Address = address.Address });
                }
            }
            // Edit reuses the original's subject and Message-ID and copies To, Cc and Bcc with
            // their types. It adds no reply link and no prefix, because the subject block below
            // handles only reply and forward.
            if (mailComposeType == MailComposeType.Edit)
            {
                messageSummary.Subject = originalMessageSummary.Subject;
                messageSummary.MessageId = originalMessageSummary.MessageId;
                //copy addresses
                foreach (var address in originalMessageSummary?.To ?? Enumerable.Empty<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress>())
                {
                    messageSummary.Addresses.Add(new OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress { Type = MailMessageSummaryAddressTypes.To, Name = address.Name, Address = address.Address });
                }
                foreach (var address in originalMessageSummary?.Cc ?? Enumerable.Empty<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress>())
                {
                    messageSummary.Addresses.Add(new OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress { Type = MailMessageSummaryAddressTypes.Cc, Name = address.Name, Address = address.Address });
                }
                foreach (var address in originalMessageSummary?.Bcc ?? Enumerable.Empty<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress>())
                {
                    messageSummary.Addresses.Add(new OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress { Type = MailMessageSummaryAddressTypes.Bcc, Name = address.Name, Address = address.Address });
                }
            }
            messageSummary.ToCache = string.Join("; ", messageSummary.To?.Select(a => !string.IsNullOrEmpty(a.Name) ? a.Name : a.Address));

            if (mailComposeType == MailComposeType.Reply || mailComposeType == MailComposeType.ReplyAll)
            {
                string replyPrefix = "Re: ";
                // The check uses "Re:" without the space and ignores case, so "RE: Hi" and "re:Hi"
                // are kept unchanged, while "Hi" becomes "Re: Hi".
                if (!originalMessageSummary.Subject.StartsWith(replyPrefix.Trim(), System.StringComparison.OrdinalIgnoreCase))
                {
                    // The prefix already ends in a space, so the result is "Re: Subject".
                    messageSummary.Subject = replyPrefix + originalMessageSummary.Subject;
                }
                else
                {
                    messageSummary.Subject = originalMessageSummary.Subject;
                }
            }
            else if (mailComposeType == MailComposeType.Forward)
            {
                string forwardPrefix = "Fwd: ";
                if (!originalMessageSummary.Subject.StartsWith(forwardPrefix.Trim(), System.StringComparison.OrdinalIgnoreCase))
                {
                    // Same rule as for replies: "fwd:" in any case is kept as it is, anything else
                    // gets "Fwd: " in front.
                    messageSummary.Subject = forwardPrefix + originalMessageSummary.Subject;
                }
                else
                {
                    messageSummary.Subject = originalMessageSummary.Subject;
                }
            }

            // Addresses built above still have Id 0 and are inserted. The Id check updates any
            // that already have a row instead of inserting them twice.
            using (var context = tempDbContextFactory.Create())
            {
                context.TempMailMessageSummaries.Update(messageSummary);

                foreach (var address in messageSummary.Addresses)
                {
                    address.SummaryId = messageSummary.Id;

                    if (address.Id == 0)
                        context.TempMailMessageAddresses.Insert(address);
                    else
                        context.TempMailMessageAddresses.Update(address);
                }
            }

            return messageSummary.Id;
        }

        /// <summary>
        /// A null body becomes an empty string. The MIME parts are built inside CreateMessage while
        /// the subject is still empty and before these addresses exist; the subject and addresses
        /// reach only the summary and address rows, through the Update below.
        /// </summary>
        public int CreatePrefilledMessage(MailMessageDataContext dataContext)
        {

            var messageSummary = CreateMessage(
                createNewBody: true,
                newBody: dataContext.Body ?? string.Empty,
                dataContext.AttachmentMessagePartMetadatas);

            messageSummary.Subject = dataContext.Subject;

            // SummaryId is already known here because CreateMessage has inserted the summary; it
            // is set again in the save loop below.
            foreach (var address in dataContext.Addresses)
            {
                messageSummary.Addresses.Add(new MailMessageSummaryAddress
                {
                    Type = address.Type,
                    Name = address.Name,
                    Address = address.Address,
                    SummaryId = messageSummary.Id
                });
            }

            messageSummary.ToCache = string.Join("; ", messageSummary.To?.Select(a => !string.IsNullOrEmpty(a.Name) ? a.Name : a.Address));

            using (var context = tempDbContextFactory.Create())
            {
                context.TempMailMessageSummaries.Update(messageSummary);

                foreach (var address in messageSummary.Addresses)
                {
                    address.SummaryId = messageSummary.Id;

                    if (address.Id == 0)
                        context.TempMailMessageAddresses.Insert(address);
                    else
                        context.TempMailMessageAddresses.Update(address);
                }
            }

            return messageSummary.Id;
        }

        /// <summary>
        /// Wraps the single Id in an array for the context's bulk delete by Id.
        /// </summary>
        public void DeleteMessage(int messageId)
        {
            using (var context = tempDbContextFactory.Create())
            {
                context.DeleteMailMessageSummariesById(new[] { messageId });
            }
        }

        /// <summary>
        /// The query runs and returns inside the using block, so the loaded summary and its
        /// addresses and parts are read before the context is disposed.
        /// </summary>
        public MailMessageSummary GetWithAddressesAndParts(int messageId)
        {
            using (var context = tempDbContextFactory.Create())
            {
                return context.TempMailMessageSummaries.GetWithAddressesAndParts(messageId);
            }
        }

        /// <summary>
        /// Runs synchronously despite the async signature. Any exception is logged and yields null,
        /// and null also results for an Id of 0 or below.
        /// </summary>
        public async Task<FileInfo> GetContentFile(int messagePartId)
        {
            FileInfo result = null;
            try
            {
                result = SaveContentToFile(messagePartId);
            }
            catch(System.Exception ex)
            {
                logger.LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// The caller owns the returned stream. It is an empty MemoryStream for an Id of 0 or below
        /// and null when reading or decoding throws.
        /// </summary>
        public async Task<Stream> GetContentStream(int messagePartId)
        {
            Stream result = null;
            try
            {
                result = WriteContentToStream(messagePartId);
            }
            catch (System.Exception ex)
            {
                logger.LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// The part row supplies the file name. Header and body blobs are chained so the decoder
        /// sees one complete MIME entity, and the decoded content is written to the attachments
        /// cache. FileMode.Create overwrites an existing file with the same name, so parts that
        /// have equal names share one path.
        /// </summary>
        private FileInfo SaveContentToFile(int messagePartId)
        {
            FileInfo result = null;

            if (messagePartId > 0)
            {
                using (var context = tempDbContextFactory.Create())
                {
                    var part = context.TempMailMessageParts.Get(messagePartId);
                    var partFileName = part.FileName;

                    using (var chain = new ChainedStream())
                    {

                        // The header is added before the body because the chain is read in order,
                        // and the decoder needs the headers before the content they describe.
                        using (var headerBlobsCont = context.TempMailMessagePartHeaders.GetStreamingContext(messagePartId))
                        using (var bodyBlobsCont = context.TempMailMessagePartBodies.GetStreamingContext(messagePartId))
                        {

                            var headerStream = headerBlobsCont.GetReadOnlyStream("Content");
                            chain.Add(headerStream, false);
                            var bodyStream = bodyBlobsCont.GetReadOnlyStream("Content");
                            chain.Add(bodyStream, false);
                            var fileNameWithoutIllegalChars = fileUtils.RemoveIllegalCharsFromFileName(partFileName);

                            // The file name is cleaned of illegal characters, joined to the cache
                            // directory with a backslash, and the full path is then trimmed to the
                            // allowed length.
                            var attDestPath = settings.AttachmentsCacheDirectory + "\\" + fileNameWithoutIllegalChars;
                            attDestPath = fileUtils.TrimToMaxFileLength(attDestPath);

                            using (var fileStream = new FileStream(attDestPath, FileMode.Create))
                            {

                                mailMessageContentDecoder.DecodeStream(chain, fileStream);

                            }

                            result = new FileInfo(attDestPath);
                        }
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Decodes the part like SaveContentToFile but into memory, and needs no file name.
        /// </summary>
        private Stream WriteContentToStream(int messagePartId)
        {
            Stream result = new MemoryStream();

            if (messagePartId > 0)
            {
                using (var context = tempDbContextFactory.Create())
                {
                    using (var chain = new ChainedStream())
                    {
                        using (var headerBlobsCont = context.TempMailMessagePartHeaders.GetStreamingContext(messagePartId))
                        using (var bodyBlobsCont = context.TempMailMessagePartBodies.GetStreamingContext(messagePartId))
                        {
                            var headerStream = headerBlobsCont.GetReadOnlyStream("Content");
                            chain.Add(headerStream, false);
                            var bodyStream = bodyBlobsCont.GetReadOnlyStream("Content");
                            chain.Add(bodyStream, false);

                            mailMessageContentDecoder.DecodeStream(chain, result);
                            // The position is reset because decoding leaves the stream at its end,
                            // and callers read from the start.
                            result.Position = 0;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The content comes from the account's part store when an account is given, and otherwise
        /// from this temp store. A null stream from GetContentStream is passed on as it is.
        /// SaveMessageStreamAsSummary disposes the stream either way.
        /// </summary>
        public async Task<IMailMessageSummary> SaveRfc822MessageAsSummary(IMailAccount mailAccount, int partId)
        {
            Stream contentStream =  null;

            if(mailAccount != null)
            {
                contentStream = await mailAccount.MessageParts.GetContentStream(partId);
            }
            else
            {
                contentStream = await GetContentStream(partId);
            }

            return SaveMessageStreamAsSummary(contentStream);
        }

        /// <summary>
        /// Any failure to open, parse or save is logged and returns null; the file stream is closed
        /// before returning.
        /// </summary>
        public IMailMessageSummary SaveEmlFileAsSummary(string filePath)
        {
            IMailMessageSummary result = null;

            try
            {
                using (var fileStream = File.Open(filePath, FileMode.Open))
                {
                    result = SaveMessageStreamAsSummary(fileStream);
                }
            }
            catch(System.Exception ex)
            {
                logger.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Takes ownership of the stream and disposes it. The summary is saved first so its Id
        /// exists, and the parts created from the same MimeMessage are then stored under that Id.
        /// Missing attachment file names are filled in before saving so that content can later be
        /// written to a named file.
        /// </summary>
        private IMailMessageSummary SaveMessageStreamAsSummary(Stream contentStream)
        {
            IMailMessageSummary result = null;

            using (contentStream)
            {
                var message = MimeKit.MimeMessage.Load(contentStream);
                if (message != null)
                {
                    var summary = BaseEntityFactory.CreateMailMessageSummary(message);
                    if (summary != null)
                    {
                        tempMessageUtils.SaveCacheMessagesWithAddressesAndParts(new MailMessageSummary[] { summary });

                        List<MailMessagePartMetadata> partMetadatas = messagePartUtils.CreateMessagePartMetadatas(message).ToList();
                        messagePartUtils.PopulateMissingAttachmentFileNames(partMetadatas);
                        messagePartUtils.SaveMessagePartsToTemp(partMetadatas, summary.Id);

                        result = summary;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Collects the messages' Ids and lets one context call set flagsToSet and clear
        /// flagsToClear on all of them.
        /// </summary>
        public void UpdateClientFlags(IEnumerable<IMailMessageSummaryLight> messages, ClientFlags flagsToSet, ClientFlags flagsToClear)
        {
            using (var context = tempDbContextFactory.Create())
            {
                context.UpdateClientFlags(messages.Select(m => m.Id), flagsToSet, flagsToClear);
            }
        }
    }
}

/*
 * Creates, restores and saves draft messages kept in the temp mail account's composition folder,
 * and stores their bodies, attachments and inline parts. CreateNewMessage, CreateReplyMessage and
 * CreatePrefilledMessage each build the temp summary through CreateMessage, which turns a built
 * MIME message into stored part rows, and then fill in addresses, subject and threading headers.
 * GetMailCompositionDataAsync and LoadMailCompositionDataAsync read that temp message back, the
 * first from a source message and the second from saved composition metadata.
 * SaveMailCompositionData writes edits back and stores metadata only after the temp message was
 * updated. Part content goes through the content decoder into temporary file streams, which are
 * disposed and deleted after storing.
 */
using System.IO;
using MimeKit;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Constants;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Collections;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Media;

namespace OfficeSuite.Mail.Core.Services;

/// <summary>
/// Registered as a singleton; the only state is the readonly services set in the constructor, so
/// one instance can serve every caller.
/// </summary>
[RegisterSingleton<IMailCompositionService>]
internal class MailCompositionService : IMailCompositionService
{
    private readonly IApplication mailApplication;
    private readonly ILogger logger;
    private readonly IMailMessageContentDecoder mailMessageContentDecoder;
    /// <summary>
    /// Builds a MIME message from a body text, a summary with its parts, and optional extra
    /// headers; CreateMessage uses it to turn a new summary into stored part rows.
    /// </summary>
    private readonly Func<string, MailMessageSummary, IReadOnlyDictionary<string, string>, IMimeMessageBuilder> mailMessageMimeMessageBuilderFactory;
    /// <summary>
    /// Builds a MIME message from EmailData; BuildMessage and CreateMailMessageDataContext use it
    /// and dispose the result.
    /// </summary>
    private readonly Func<EmailData, IMimeMessageBuilder> emailDataMimeMessageBuilderFactory;
    /// <summary>
    /// Turns a built MIME message into part metadatas whose MessagePart values become the summary's
    /// stored parts.
    /// </summary>
    private readonly MimeMessageUtils mimeMessageUtils;
    /// <summary>
    /// Supplies CalendarContentTypes, used when creating summaries and when setting the calendar
    /// client flag.
    /// </summary>
    private readonly IGlobalSettings settings;
    /// <summary>
    /// Expands address groups in the To list so that ToCache holds the members' names or addresses.
    /// </summary>
    private readonly IMailGroupExpander mailGroupExpander;

    public MailCompositionService(
        IApplication mailApplication,
        ILogger logger,
        IMailMessageContentDecoder mailMessageContentDecoder,
        Func<string, MailMessageSummary, IReadOnlyDictionary<string, string>, IMimeMessageBuilder> mailMessageMimeMessageBuilderFactory,
        Func<EmailData, IMimeMessageBuilder> emailDataMimeMessageBuilderFactory,
        MimeMessageUtils mimeMessageUtils,
        IGlobalSettings settings,
        IMailGroupExpander mailGroupExpander)
    {
        this.mailApplication = mailApplication;
        this.logger = logger;
        this.mailMessageContentDecoder = mailMessageContentDecoder;
        this.mailMessageMimeMessageBuilderFactory = mailMessageMimeMessageBuilderFactory;
        this.emailDataMimeMessageBuilderFactory = emailDataMimeMessageBuilderFactory;
        this.mimeMessageUtils = mimeMessageUtils;
        this.settings = settings;
        this.mailGroupExpander = mailGroupExpander;
    }

    /// <summary>
    /// Gathers what an editor needs for the temp message newMessage, merged with data from
    /// inReplyOfMessage according to the compose type. Any exception is wrapped in
    /// MailCompositionException, so callers catch one type; in the shown code the method either
    /// returns data or throws.
    /// </summary>
    public async Task<MailCompositionData?> GetMailCompositionDataAsync(AccountItem newMessage, AccountItem? inReplyOfMessage, MailComposeType mailComposeType)
    {
        try
        {
            var newMessageAccount = mailApplication.GetAccount<IMailAccount>(newMessage.Account);
            var newMessageSummary = newMessageAccount.MailMessages.GetWithAddressesAndParts((ulong)newMessage.Id);

            // For Edit the headers come from the source message instead, loaded further down, so
            // the new message's header part is not read here.
            Dictionary<string, string> additionalHeaders = new Dictionary<string, string>();
            if (mailComposeType != MailComposeType.Edit)
            {
                additionalHeaders = await LoadAdditionalHeadersFromMessageHeaderPartAsync(newMessageSummary, newMessageAccount);
            }

            AccountItem? lastSavedDraftMessage = null;
            var importance = newMessageSummary.Importance;
            // Starts as the temp message's own In-Reply-To; it keeps this value when there is no
            // source message or the compose type is New.
            string? inReplyTo = newMessageSummary.InReplyTo;
            // References start empty and are filled only from the source message; the temp
            // message's own References are not read here.
            var references = new List<string>();
            // Parts are split into three lists of account-qualified ids: attachments, static
            // bodies, and every other leaf part. Multipart containers are dropped, because they
            // hold no content of their own.
            var attachments = newMessageSummary.Attachments.Select(p => new AccountMessagePartId(newMessage.Account, p.Id)).ToList();
            var staticBodies = newMessageSummary.StaticBodies.Select(p => new AccountMessagePartId(newMessage.Account, p.Id)).ToList();
            var nonAttachments = newMessageSummary.MessageParts
                .Where(p => !p.Types.HasFlag(MailMessagePartTypes.Multipart))
                .Except(newMessageSummary.Attachments)
                .Except(newMessageSummary.StaticBodies)
                .Select(p => new AccountMessagePartId(newMessage.Account, p.Id))
                .ToList();

            // If the source account or its summary cannot be found, merging is skipped and the
            // result describes the temp message alone.
            if (inReplyOfMessage != null)
            {
                var inReplyOfMessageAccount = mailApplication.GetAccount<IMailAccount>(inReplyOfMessage.Account);
                if (inReplyOfMessageAccount != null)
                {
                    var inReplyOfMessageSummary = inReplyOfMessageAccount.MailMessages.GetWithAddressesAndParts((ulong)inReplyOfMessage.Id);
                    if (inReplyOfMessageSummary != null)
                    {
                        // An edited message keeps the extra headers of the message being edited,
                        // not those of the fresh temp copy.
                        if (mailComposeType == MailComposeType.Edit)
                        {
                            additionalHeaders = await LoadAdditionalHeadersFromMessageHeaderPartAsync(inReplyOfMessageSummary, inReplyOfMessageAccount);
                        }

                        // Forward and Edit inherit the source importance; Reply and ReplyAll keep
                        // the temp message's importance.
                        if (mailComposeType == MailComposeType.Forward || mailComposeType == MailComposeType.Edit)
                        {
                            importance = inReplyOfMessageSummary.Importance;
                        }
                        // Reply, ReplyAll and Forward thread on the source Message-ID; Edit keeps
                        // the source's own In-Reply-To so the edited message stays in the same
                        // place in its thread.
                        if (mailComposeType == MailComposeType.Reply || mailComposeType == MailComposeType.ReplyAll || mailComposeType == MailComposeType.Forward)
                        {
                            inReplyTo = inReplyOfMessageSummary.MessageId;
                        }
                        else if (mailComposeType == MailComposeType.Edit)
                        {
                            inReplyTo = inReplyOfMessageSummary.InReplyTo;
                        }

                        // References are stored as one string joined with '|', the format written
                        // by UpdateTempMessage and CreateReplyMessage; this list is taken for
                        // every compose type.
                        if (inReplyOfMessageSummary.References != null)
                        {
                            references = inReplyOfMessageSummary.References.Split(new char[] { '|' }).ToList();
                        }
                        // Keep the original In-Reply-To and References
                        if (mailComposeType == MailComposeType.Reply || mailComposeType == MailComposeType.ReplyAll || mailComposeType == MailComposeType.Forward)
                        {
                            // The source In-Reply-To, then its Message-ID, are appended unless
                            // already present, compared without case. Example: References "a|b",
                            // In-Reply-To "B", Message-ID "c" gives a, b, c, because "B" matches
                            // "b".
                            if (!string.IsNullOrEmpty(inReplyOfMessageSummary.InReplyTo))
                            {
                                if (!references.Select(x => x.ToLower()).Contains(inReplyOfMessageSummary.InReplyTo.ToLower()))
                                {
                                    references.Add(inReplyOfMessageSummary.InReplyTo);
                                }
                            }
                            if (!string.IsNullOrEmpty(inReplyOfMessageSummary.MessageId))
                            {
                                if (!references.Select(x => x.ToLower()).Contains(inReplyOfMessageSummary.MessageId.ToLower()))
                                {
                                    references.Add(inReplyOfMessageSummary.MessageId);
                                }
                            }
                        }

                        var inReplyOfMessageAttachments =
                            inReplyOfMessageSummary.Attachments.Select(p => new AccountMessagePartId(inReplyOfMessage.Account, p.Id)).ToList();
                        var inReplyOfMessageStaticBodies =
                            inReplyOfMessageSummary.StaticBodies.Select(p => new AccountMessagePartId(inReplyOfMessage.Account, p.Id)).ToList();

                        // Reply and ReplyAll do not carry the source attachments or static bodies;
                        // Forward, Edit and New do.
                        var includeAttachmentsInCompositionData = mailComposeType == MailComposeType.Forward || mailComposeType == MailComposeType.Edit ||
                                                                  mailComposeType == MailComposeType.New;

                        // Source leaf parts other than attachments, static bodies and the plain
                        // and HTML bodies; the source text bodies are left out of this list.
                        var inReplyOfMessageNonAttachments = inReplyOfMessageSummary.MessageParts
                            .Where(p => !p.Types.HasFlag(MailMessagePartTypes.Multipart))
                            .Except(inReplyOfMessageSummary.Attachments)
                            .Except(inReplyOfMessageSummary.StaticBodies)
                            .Except(new MailMessagePart[] { inReplyOfMessageSummary.PlainTextBody, inReplyOfMessageSummary.HtmlBody })
                            .Select(p => new AccountMessagePartId(inReplyOfMessage.Account, p.Id))
                            .ToList();

                        if (includeAttachmentsInCompositionData)
                        {
                            attachments.AddRange(inReplyOfMessageAttachments);
                            staticBodies.AddRange(inReplyOfMessageStaticBodies);
                        }

                        // Added for every compose type, unlike the attachments above, so a Reply
                        // also lists the source's other leaf parts.
                        nonAttachments.AddRange(inReplyOfMessageNonAttachments);

                        // A source flagged Draft is recorded as the last saved draft of this
                        // composition.
                        if (inReplyOfMessageSummary.CombinedFlags.HasFlag(MailMessageFlags.Draft))
                        {
                            lastSavedDraftMessage = new(inReplyOfMessage.Account, inReplyOfMessage.Id);
                        }
                    }
                }
            }

            // The address-group metadata is loaded for the temp message, not for the source.
            return new MailCompositionData()
            {
                MessageId = newMessageSummary.MessageId,
                Subject = newMessageSummary?.Subject,
                Importance = importance,
                InReplyTo = inReplyTo,
                References = references,
                Addresses = newMessageSummary?.Addresses,
                AddressGroupMetadatas = newMessageAccount.Metadata.LoadAddressGroupMetadatas(newMessageSummary.Id),
                Attachments = attachments,
                NonAttachments = nonAttachments,
                StaticBodies = staticBodies,
                LastSavedDraftMessage = lastSavedDraftMessage,
                AdditionalHeaders = additionalHeaders,
            };
        }
        catch (Exception ex)
        {
            // Keeps the original exception as the inner cause for callers that handle the wrapper.
            throw new MailCompositionException(ex);
        }
    }

    /// <summary>
    /// Restores a composition from a temp message plus metadata saved by SaveMailCompositionData.
    /// Returns null when the temp message no longer exists; otherwise the part lists are rebuilt
    /// from the metadata, not from the message's own parts.
    /// </summary>
    public async Task<MailCompositionData?> LoadMailCompositionDataAsync(int tempMessageId, ICompositionMetadata compositionMetadata)
    {
        var tempEmail = mailApplication.GetTempAccount<IMailAccount>();
        var mailMessage = tempEmail.MailMessages.GetWithAddressesAndParts((ulong)tempMessageId);
        MailCompositionData? result = null;

        if (mailMessage != null)
        {
            var attachments = new List<AccountMessagePartId>();
            var nonAttachments = new List<AccountMessagePartId>();
            var staticBodies = new List<AccountMessagePartId>();

            // The temp message's X-OSM headers are reloaded so they are kept across restore.
            var additionalHeaders = await LoadAdditionalHeadersFromMessageHeaderPartAsync(mailMessage, tempEmail);

            // Each saved part is resolved by account id; parts whose account is gone, or is not a
            // mail account, are skipped without logging.
            foreach (var metadataMessagePartEntity in compositionMetadata.MessageParts)
            {
                var account = mailApplication.AllAccounts.FirstOrDefault(acc => acc.Id == metadataMessagePartEntity.AccountId);
                if (account != null)
                {
                    var messagePairs = new AccountMessagePartId(account, (ulong)metadataMessagePartEntity.MessagePartId);
                    if (mailApplication.GetAccount<IMailAccount>(messagePairs.Account) == null)
                        continue;

                    // InlineAttachment parts go to NonAttachments, the list
                    // GetMailCompositionDataAsync fills with leaf parts that are neither
                    // attachments nor static bodies.
                    switch (metadataMessagePartEntity.CompositionPartType)
                    {
                        case CompositionPartType.Attachment:
                            attachments.Add(messagePairs);
                            break;
                        case CompositionPartType.InlineAttachment:
                            nonAttachments.Add(messagePairs);
                            break;
                        case CompositionPartType.StaticBody:
                            staticBodies.Add(messagePairs);
                            break;
                        // Any other part type is logged and left out of every list.
                        default:
                            logger.LogError($"MailCompositionService.LoadMailCompositionData: message part with Id={messagePairs.MessagePartId}, AccountId={messagePairs.Account.Id} not found in CompositionData.");
                            break;
                    }
                }
            }

            AccountItem? lastSavedDraftMessage = null;
            // The draft link is restored only when both ids are positive and the draft still
            // exists in that account; otherwise it stays null.
            if (compositionMetadata.LastSavedDraftMessageId > 0 && compositionMetadata.LastSavedDraftAccountId > 0)
            {
                var account = mailApplication.GetAccount<IMailAccount>(compositionMetadata.LastSavedDraftAccountId);
                if (account != null && account.MailMessages.GetMessageSummary((ulong)compositionMetadata.LastSavedDraftMessageId) != null)
                {
                    lastSavedDraftMessage = new(account.Account, compositionMetadata.LastSavedDraftMessageId);
                }
            }

            result = new()
            {
                MessageId = mailMessage.MessageId,
                Subject = mailMessage.Subject,
                Importance = mailMessage.Importance,
                InReplyTo = mailMessage.InReplyTo,
                References = mailMessage.References.Split(new char[] { '|' }).ToList(),
                Addresses = mailMessage.Addresses,
                AddressGroupMetadatas = tempEmail.Metadata.LoadAddressGroupMetadatas(mailMessage.Id),
                Attachments = attachments,
                NonAttachments = nonAttachments,
                StaticBodies = staticBodies,
                LastSavedDraftMessage = lastSavedDraftMessage,
                AdditionalHeaders = additionalHeaders,
            };
        }

        return result;
    }

    /// <summary>
    /// Returns null unless both ids are positive and the id resolves to a mail account; the message
    /// itself is not looked up.
    /// </summary>
    private AccountItem GetAccountMessage(int messageId, int accountId)
    {
        AccountItem accountMessage = null;
        if (messageId > 0 && accountId > 0)
        {
            var account = mailApplication.GetAccount<IMailAccount>(accountId);
            if (account != null)
            {
                accountMessage = new(account.Account, messageId);
            }
        }

        return accountMessage;
    }

    /// <summary>
    /// Writes the editor state into the temp message, then saves the composition metadata under
    /// that message's id. The metadata is saved only when UpdateTempMessage found and updated the
    /// message, so there is never metadata for a missing temp message.
    /// </summary>
    public void SaveMailCompositionData(AccountItem tempAccountMessage, ICompositionMailMessage compositionMailMessage, ICompositionMetadata compositionMetadata)
    {
        bool tempMessageUpdated = UpdateTempMessage(tempAccountMessage, compositionMailMessage);

        if (tempMessageUpdated)
        {
            // UpdateTempMessage returned true only after resolving this account, so the lookup
            // here finds it again.
            mailApplication.GetAccount<IMailAccount>(tempAccountMessage.Account)
                .Metadata.SaveMailCompositionMetadata((ulong)tempAccountMessage.Id, compositionMetadata);
        }
    }

    /// <summary>
    /// Lists saved compositions by reading every summary in the temp composition folder and loading
    /// its metadata; summaries without metadata are left out.
    /// </summary>
    public IEnumerable<ICompositionMetadata> GetMailCompositionMetadatas()
    {
        var compositionMetadatas = new List<ICompositionMetadata>();

        var tempMailAccount = mailApplication.GetTempAccount<IMailAccount>();
        var compositionFolder = tempMailAccount.Folders.CompositionFolder;
        var summaries = tempMailAccount.MailMessages.GetMailMessageSummariesByFolderId(compositionFolder.Id);
        foreach (var summary in summaries)
        {
            var metadata = tempMailAccount.Metadata.LoadMailCompositionMetadata(summary.Id);

            if (metadata != null)
            {
                compositionMetadatas.Add(metadata);
            }
        }

        return compositionMetadatas;
    }

    /// <summary>
    /// Returns false when the account or the temp message is missing, and changes nothing then.
    /// Otherwise it copies header fields, stamps both dates with the same time, replaces all
    /// address rows, saves group metadata, refreshes the sender and recipient caches, updates the
    /// summary and rewrites the text body.
    /// </summary>
    private bool UpdateTempMessage(AccountItem tempAccountMessage, ICompositionMailMessage compositionMailMessage)
    {
        var result = false;
        MailMessageSummary mailMessage = null;
        var account = mailApplication.GetAccount<IMailAccount>(tempAccountMessage.Account);
        if (account != null)
        {
            mailMessage = account.MailMessages.GetWithAddresses((ulong)tempAccountMessage.Id);
        }
        if (mailMessage != null)
        {
            // One value feeds both UtcDate and UtcDeliveryDate so they match; it is passed through
            // FloorTicks with TimeSpan.TicksPerSecond.
            var utcNow = DateTime.UtcNow.FloorTicks(TimeSpan.TicksPerSecond);
            mailMessage.MessageId = compositionMailMessage.MessageId;
            mailMessage.Subject = compositionMailMessage.Subject;
            mailMessage.Importance = compositionMailMessage.Importance;
            mailMessage.InReplyTo = compositionMailMessage.InReplyTo;
            // Stored as one '|'-joined string, the format split by the load methods; an empty list
            // gives an empty string.
            mailMessage.References = string.Join("|", compositionMailMessage.References);
            mailMessage.UtcDate = utcNow;
            mailMessage.UtcDeliveryDate = utcNow;

            // Stored rows are deleted and the in-memory list cleared first, so the rows inserted
            // below are the full address set with no stale entries.
            account.MailMessages.DeleteMailAddresses(mailMessage.Id);
            mailMessage.Addresses.Clear();

            // Group entries are skipped when adding addresses; they are kept through the group
            // metadata saved below.
            AddAddressesToTempMessage(mailMessage, compositionMailMessage.From, MailMessageSummaryAddressTypes.From);
            AddAddressesToTempMessage(mailMessage, compositionMailMessage.Sender, MailMessageSummaryAddressTypes.Sender);
            AddAddressesToTempMessage(mailMessage, compositionMailMessage.To, MailMessageSummaryAddressTypes.To);
            AddAddressesToTempMessage(mailMessage, compositionMailMessage.Cc, MailMessageSummaryAddressTypes.Cc);
            AddAddressesToTempMessage(mailMessage, compositionMailMessage.Bcc, MailMessageSummaryAddressTypes.Bcc);
            AddAddressesToTempMessage(mailMessage, compositionMailMessage.ReplyTo, MailMessageSummaryAddressTypes.ReplyTo);

            foreach (var mailAddress in mailMessage.Addresses)
            {
                account.MailMessages.InsertMailAddress(mailMessage.Id, mailAddress);
            }

            // Groups are saved separately because AddAddressesToTempMessage keeps only plain
            // addresses.
            var groupMetadatas = new MailGroupMetadataBuilder().BuildGroupMetadatas(compositionMailMessage);
            account.Metadata.SaveAddressGroupMetadatas(mailMessage.Id, groupMetadatas);

            // Empty string when the message has no From address.
            mailMessage.SenderCache = mailMessage.From?.FirstOrDefault()?.ToNameOrAddressString() ?? string.Empty;
            // Unlike the stored rows, this cache expands groups, so group members appear by name
            // or, when the name is empty, by address.
            mailMessage.ToCache = string.Join(StringConstants.MailboxAddressSeparator,
                mailGroupExpander.ExpandAddresses(compositionMailMessage.To).Select(a => !string.IsNullOrEmpty(a.Name) ? a.Name : a.Address)
            );

            account.MailMessages.UpdateSummary(mailMessage);

            // Only the first part flagged Text gets the new body; if there is none the body is not
            // stored, yet the method still returns true.
            var mailMessagePart = account.MessageParts.GetMessageParts((ulong)tempAccountMessage.Id).Where(p => p.Types.HasFlag(MailMessagePartTypes.Text))
                .FirstOrDefault();
            if (mailMessagePart != null)
            {
                UpdatePartBody(mailMessagePart, account, compositionMailMessage.Body);
            }

            result = true;
        }

        return result;
    }

    /// <summary>
    /// Adds one summary address of the given type for each plain address, stamped with the message
    /// id; group entries and group references are skipped.
    /// </summary>
    private void AddAddressesToTempMessage(MailMessageSummary message, IEnumerable<MailMessageAddress> addresses, MailMessageSummaryAddressTypes type)
    {
        foreach (var address in addresses.Where(x => x is not MailMessageAddressGroupReference && x is not MailMessageAddressGroup))
        {
            var mailMessageSummaryAddress = new MailMessageSummaryAddress()
            {
                Type = type,
                Name = address.Name,
                Address = address.Address,
                SummaryId = message.Id,
            };

            message.Addresses.Add(mailMessageSummaryAddress);
        }
    }

    /// <summary>
    /// Replaces the stored body of an existing text part. A MimeKit TextPart is rebuilt from the
    /// part's stored subtype, disposition, content id, transfer encoding and charset, filled with
    /// the text, encoded by the decoder, and only the encoded body stream is written. A null body
    /// is stored as empty text.
    /// </summary>
    private void UpdatePartBody(MailMessagePart messagePart, IMailAccount mailAccount, string body = "")
    {
        EncodedMessagePartContentStream? encodedContent = null;
        try
        {
            var mimePart = new TextPart(messagePart.ContentMediaSubType)
            {
                ContentDisposition = messagePart.ContentDisposition != null ? new ContentDisposition(messagePart.ContentDisposition) : null,
                ContentId = messagePart.ContentId,
                ContentTransferEncoding = ContentTransferEncoding.FromString(messagePart.ContentTransferEncoding),
            };
            mimePart.ContentType.Charset = messagePart.ContentCharset;
            mimePart.Text = body ?? string.Empty;

            using (var performanceMonitor = new PerformanceMonitor(logger, $"EncodeOptimized PerfMonitor"))
            {
                encodedContent = mailMessageContentDecoder.EncodeOptimized(mimePart);
            }

            // Only the body is rewritten; the part's stored header is left unchanged.
            mailAccount.MessageParts.UpdatePartBody(messagePart, encodedContent.BodyStream);
        }
        finally
        {
            // Each stream is disposed before its file is deleted, using the stream's Name as the
            // path; delete errors are ignored so cleanup never throws from the finally block.
            if (encodedContent?.HeaderStream != null)
            {
                string filename = encodedContent.HeaderStream.Name!;
                encodedContent.HeaderStream.Dispose();
                try { File.Delete(filename); } catch { };
            }
            if (encodedContent?.BodyStream != null)
            {
                string filename = encodedContent.BodyStream.Name!;
                encodedContent.BodyStream.Dispose();
                try { File.Delete(filename); } catch { };
            }
        }
    }

    /// <summary>
    /// Returns true for an empty input or when every pair has a null account. Pairs with no account
    /// are dropped, and all remaining ids are checked against the first pair's account only. The
    /// store query runs on the thread pool through Task.Run.
    /// </summary>
    public async Task<bool> AllPartsHaveContentAsync(IEnumerable<AccountMessagePartId> accountMessageParts)
    {
        var result = true;
        var accountMessagePartPairs = accountMessageParts.Where(pair => pair.Account != null).ToArray();
        if (accountMessagePartPairs.Count() > 0)
        {
            var account = accountMessagePartPairs.First().Account;
            var mailAccount = mailApplication.GetAccount<IMailAccount>(account);
            result = await Task.Run(() =>
                   mailAccount.MessageParts.AllPartsHaveContent(accountMessagePartPairs.Select(pair => pair.MessagePartId))
                );
        }

        return result;
    }

    /// <summary>
    /// Creates the metadata row for a file attachment with base64 transfer encoding and the file
    /// name, linked to the destination message; its content is stored later by
    /// SaveAttachmentContent.
    /// </summary>
    public MailMessagePart CreateAttachmentMessagePart(FileInfo fileInfo, int destinationMessageId)
    {
        // The media type comes from the file extension as a type/subtype pair in Key and Value.
        var mediaType = MediaTypeUtils.GetMediaType(fileInfo.Extension);
        var mimeType = mediaType.Key;
        var mimeSubType = mediaType.Value;

        //  If mediaType is message/rfc822, change it to application/octet-stream to avoid invalid modifying attached file content.
        if (mimeType.ToLower() == "message" && mimeSubType.ToLower() == "rfc822")
        {
            mimeType = "application";
            mimeSubType = "octet-stream";
        }

        MimeEntity mimeEntity = MimeEntityFactory.CreateAttachmentMimeEntity(mimeType, mimeSubType, fileInfo.Name, "base64");
        var messagePart = BaseEntityFactory.CreateMessagePart(mimeEntity);
        messagePart.SummaryId = (ulong)destinationMessageId;
        return messagePart;
    }

    /// <summary>
    /// Creates the metadata row for attaching another message as message/rfc822, named after its
    /// subject plus ".eml"; a null subject gives just ".eml", since string concatenation treats
    /// null as empty.
    /// </summary>
    public MailMessagePart CreateRfc822MessagePart(IMailAccount sourceMailAccount, int sourceMessageId, int destinationMessageId)
    {
        var sourceMailMessageSummary = sourceMailAccount.MailMessages.GetMessageSummary((ulong)sourceMessageId);
        MimeEntity mimeEntity = MimeEntityFactory.CreateAttachmentMimeEntity("message", "rfc822", sourceMailMessageSummary.Subject + ".eml", "base64");
        var messagePart = BaseEntityFactory.CreateMessagePart(mimeEntity);
        messagePart.SummaryId = (ulong)destinationMessageId;
        return messagePart;
    }

    /// <summary>
    /// Rebuilds a MIME entity from the stored part's type, subtype, file name and transfer
    /// encoding, fills it from the stream, and saves header and body in the temp account. That
    /// account is used whatever account the part came from.
    /// </summary>
    public void SaveAttachmentContent(MailMessagePart messagePart, Stream stream)
    {
        MimeEntity mimePart = MimeEntityFactory.CreateAttachmentMimeEntity(
            messagePart.ContentMediaType, messagePart.ContentMediaSubType,
            messagePart.FileName, messagePart.ContentTransferEncoding);

        // Ordinary attachments take the stream as raw content; message/rfc822 parts parse the
        // stream as a whole message, so the stream must hold a valid message for them.
        if (!messagePart.Types.HasFlag(MailMessagePartTypes.MessageRfc822))
        {
            (mimePart as MimePart).Content = new MimeContent(stream);
        }
        else
        {
            (mimePart as MessagePart).Message = MimeMessage.Load(stream);
        }
        var tempAccount = mailApplication.GetTempAccount<IMailAccount>();

        TempSavePartInternal(messagePart, mimePart, tempAccount);
    }

    /// <summary>
    /// Creates inline part metadata whose Content-Id is cid, linked to summaryId; SaveInlineContent
    /// stores its content.
    /// </summary>
    public MailMessagePart CreateInlineMessagePart(int summaryId, string cid, string mimeType, string mimeSubType)
    {
        var part = BaseEntityFactory.CreateMessagePart(MimeEntityFactory.CreateInlineContentMimePart(mimeType, mimeSubType, cid));
        part.SummaryId = (ulong)summaryId;
        return part;
    }

    /// <summary>
    /// contentEncoding tells MimeKit how the stream is already encoded; the Default value marks the
    /// stream as unencoded raw content.
    /// </summary>
    public void SaveInlineContent(MailMessagePart messagePart, Stream stream, ContentEncoding contentEncoding = ContentEncoding.Default)
    {
        var mimePart = MimeEntityFactory.CreateInlineContentMimePart(messagePart.ContentMediaType, messagePart.ContentMediaSubType, messagePart.ContentId);
        mimePart.Content = new MimeContent(stream, contentEncoding);

        var tempAccount = mailApplication.GetTempAccount<IMailAccount>();

        TempSavePartInternal(messagePart, mimePart, tempAccount);
    }

    /// <summary>
    /// Encodes a MIME entity through the decoder and saves the part together with its header and
    /// body streams, then disposes and deletes both temporary files as UpdatePartBody does.
    /// </summary>
    private void TempSavePartInternal(MailMessagePart messagePart, MimeEntity mimePart, IMailAccount mailAccount)
    {
        EncodedMessagePartContentStream? encodedContent = null;
        try
        {
            using (var performanceMonitor = new PerformanceMonitor(logger, $"EncodeOptimized PerfMonitor"))
            {
                encodedContent = mailMessageContentDecoder.EncodeOptimized(mimePart);
            }

            mailAccount.MessageParts.SavePartWithBodyAndHeader(messagePart, encodedContent.HeaderStream, encodedContent.BodyStream);
        }
        finally
        {
            if (encodedContent?.HeaderStream != null)
            {
                string filename = encodedContent.HeaderStream.Name!;
                encodedContent.HeaderStream.Dispose();
                try { File.Delete(filename); } catch { };
            }
            if (encodedContent?.BodyStream != null)
            {
                string filename = encodedContent.BodyStream.Name!;
                encodedContent.BodyStream.Dispose();
                try { File.Delete(filename); } catch { };
            }
        }
    }

    /// <summary>
    /// Builds an unsaved summary from EmailData: the MIME message is built, converted into a
    /// summary with its part rows, and disposed before returning. The calendar flag is set
    /// afterwards from the part types.
    /// </summary>
    public MailMessageSummary BuildMessage(Account account, EmailData emailData)
    {
        MailMessageSummary message;
        using (var mimeMessage = emailDataMimeMessageBuilderFactory(emailData).Build())
        {
            message = BaseEntityFactory.CreateMailMessageSummary(account, mimeMessage, settings.CalendarContentTypes);
            message.MessageParts = mimeMessageUtils.CreateMessagePartMetadatas(mimeMessage).Select(x => x.MessagePart).ToList();
        }

        SetCalendarFlagIfNeeded(message);
        return message;
    }

    /// <summary>
    /// Converts EmailData into the data context used by CreatePrefilledMessage. Inline parts and
    /// attachment parts become its attachment metadata, inline first; parts that are neither are
    /// dropped. Address groups are left out of the From, To, Cc and Bcc lists and kept in
    /// GroupMetadatas instead.
    /// </summary>
    public MailMessageDataContext CreateMailMessageDataContext(EmailData emailData)
    {
        List<MailMessagePartMetadata> messagePartMetadatas;
        using (var message = emailDataMimeMessageBuilderFactory(emailData).Build())
        {
            messagePartMetadatas = mimeMessageUtils.CreateMessagePartMetadatas(message).ToList();
        }

        var mailMessagePartMetadatas = messagePartMetadatas.Where(m => m.MessagePart.Types.HasFlag(MailMessagePartTypes.Inline)).ToList();
        // Inline parts are removed first, so a part flagged both Inline and Attachment is counted
        // once.
        var attachmentMessagePartMetadatas = messagePartMetadatas.Except(mailMessagePartMetadatas).Where(x => x.MessagePart.Types.HasFlag(MailMessagePartTypes.Attachment)).ToList();

        return new MailMessageDataContext
        {
            From = emailData.From.Where(x => x is not EmailAddressGroup).Select(e => new MailMessageSummaryAddress
            {
                Name = e.Name,
                Address = e.Address,
                Type = MailMessageSummaryAddressTypes.From,
            }),
            To = emailData.To.Where(x => x is not EmailAddressGroup).Select(e => new MailMessageSummaryAddress
            {
                Name = e.Name,
                Address = e.Address,
                Type = MailMessageSummaryAddressTypes.To,
            }),
            Cc = emailData.Cc.Where(x => x is not EmailAddressGroup).Select(e => new MailMessageSummaryAddress
            {
                Name = e.Name,
                Address = e.Address,
                Type = MailMessageSummaryAddressTypes.Cc,
            }),
            Bcc = emailData.Bcc.Where(x => x is not EmailAddressGroup).Select(e => new MailMessageSummaryAddress
            {
                Name = e.Name,
                Address = e.Address,
                Type = MailMessageSummaryAddressTypes.Bcc,
            }),

            Body = emailData.Body,
            Subject = emailData.Subject,
            AttachmentMessagePartMetadatas = mailMessagePartMetadatas.Union(attachmentMessagePartMetadatas).ToList(),
            GroupMetadatas = new MailGroupMetadataBuilder().BuildGroupMetadatas(emailData),
            AdditionalHeaders = emailData.AdditionalHeaders,
        };
    }

    /// <summary>
    /// Creates an empty draft in the temp account and returns its temp-account item, not one in the
    /// outgoing account.
    /// </summary>
    public AccountItem CreateNewMessage(Account outgoingAccount)
    {
        MailMessageSummary newMessage = CreateMessage(outgoingAccount);
        return new AccountItem(mailApplication.GetTempAccount<IMailAccount>().Account, (int)newMessage.Id);
    }

    /// <summary>
    /// Creates and saves a temp summary in the composition folder with an empty subject, Normal
    /// importance, a generated Message-ID and one timestamp for both dates. From and Sender come
    /// from the outgoing account when it resolves to a mail account; otherwise the draft has no
    /// addresses.
    /// </summary>
    private MailMessageSummary CreateMessage(Account outgoingAccount, string? newBody = null, IEnumerable<MailMessagePartMetadata>? attachmentMessagePartMetadatas = null, IReadOnlyDictionary<string, string>? additionalHeaders = null)
    {
        var tempAccount = mailApplication.GetTempAccount<IMailAccount>();
        var compositionFolder = tempAccount.Folders.CompositionFolder;
        var utcNow = DateTime.UtcNow.FloorTicks(TimeSpan.TicksPerSecond);

        var newMessage = new MailMessageSummary
        {
            Account = tempAccount.Account,
            Subject = string.Empty,
            FolderId = compositionFolder.Id,
            MessageId = SafeMessageId.Generate(),
            Importance = MailImportance.Normal,
            UtcDate = utcNow,
            UtcDeliveryDate = utcNow,
        };

        var outgoingMailAccount = mailApplication.GetAccount<IMailAccount>(outgoingAccount);
        if (outgoingMailAccount != null)
        {
            var outgoingAccountMailAddress = outgoingMailAccount.MailAddress;
            var outgoingAccountDisplayName = outgoingMailAccount.DisplayName;

            newMessage.Addresses.Add(new MailMessageSummaryAddress
            {
                Type = MailMessageSummaryAddressTypes.From,
                Name = outgoingAccountDisplayName,
                Address = outgoingAccountMailAddress,
            });

            newMessage.Addresses.Add(new MailMessageSummaryAddress
            {
                Type = MailMessageSummaryAddressTypes.Sender,
                Name = outgoingAccountDisplayName,
                Address = outgoingAccountMailAddress,
            });
        }

        // Attachment parts are added before building, so the MIME builder receives them along with
        // the body and headers.
        if (attachmentMessagePartMetadatas != null)
        {
            foreach (var messagePartMetadata in attachmentMessagePartMetadatas)
            {
                newMessage.MessageParts.Add(messagePartMetadata.MessagePart);
            }
        }

        // The part list is then replaced by the parts of the built MIME message, so the stored
        // rows match its structure; a null body is built as empty text.
        using (var message = mailMessageMimeMessageBuilderFactory(newBody ?? string.Empty, newMessage, additionalHeaders).Build())
        {
            newMessage.MessageParts.Clear();
            foreach (var messagePart in mimeMessageUtils.CreateMessagePartMetadatas(message).Select(m => m.MessagePart))
            {
                newMessage.MessageParts.Add(messagePart);
            }
        }

        // Callers read newMessage.Id after this save to build the returned item.
        tempAccount.MailMessages.SaveMessage(newMessage);

        return newMessage;
    }

    /// <summary>
    /// Creates a temp draft for Reply, ReplyAll, Forward or Edit of an existing message and returns
    /// its temp-account item. It returns null when the item is null or the source account or
    /// summary cannot be found. CreateMessage saves the base draft first; the fields changed below
    /// are persisted at the end by UpdateSummaryAndAddresses.
    /// </summary>
    public AccountItem CreateReplyMessage(Account outgoingAccount, MailComposeType mailComposeType, AccountItem repliedAccountMessage, IReadOnlyDictionary<string, string>? additionalHeaders = null)
    {
        AccountItem result = null;

        if (repliedAccountMessage != null)
        {
            var repliedMailAccount = mailApplication.GetAccount<IMailAccount>(repliedAccountMessage.Account);
            // A replied message no longer in the store gives no reply, and no temp message is made.
            var repliedMessageSummary = repliedMailAccount?.MailMessages.GetWithAddressesAndBodies((ulong)repliedAccountMessage.Id);
            if (repliedMessageSummary != null)
            {
                // The source body text becomes the new draft's body; it is empty when the source
                // has no body part.
                var messageBody = GetMessageBody(repliedMailAccount, (ulong)repliedAccountMessage.Id);
                var newMessage = CreateMessage(outgoingAccount, messageBody, additionalHeaders: additionalHeaders);

                // Copy information from the repliedMessage
                if (mailComposeType == MailComposeType.Forward || mailComposeType == MailComposeType.Edit)
                {
                    newMessage.Importance = repliedMessageSummary.Importance;
                }
                if (mailComposeType == MailComposeType.Reply || mailComposeType == MailComposeType.ReplyAll || mailComposeType == MailComposeType.Forward)
                {
                    newMessage.InReplyTo = repliedMessageSummary.MessageId;
                }
                else if (mailComposeType == MailComposeType.Edit)
                {
                    newMessage.InReplyTo = repliedMessageSummary.InReplyTo;
                }

                // Keep the original In-Reply-To and References
                var references = new List<string>();
                if (repliedMessageSummary.References != null)
                {
                    references = repliedMessageSummary.References.Split(new char[] { '|' }).ToList();
                }
                if (mailComposeType == MailComposeType.Reply || mailComposeType == MailComposeType.ReplyAll || mailComposeType == MailComposeType.Forward)
                {
                    if (!string.IsNullOrEmpty(repliedMessageSummary.InReplyTo))
                    {
                        if (!references.Select(x => x.ToLower()).Contains(repliedMessageSummary.InReplyTo.ToLower()))
                        {
                            references.Add(repliedMessageSummary.InReplyTo);
                        }
                    }
                    if (!string.IsNullOrEmpty(repliedMessageSummary.MessageId))
                    {
                        if (!references.Select(x => x.ToLower()).Contains(repliedMessageSummary.MessageId.ToLower()))
                        {
                            references.Add(repliedMessageSummary.MessageId);
                        }
                    }
                }
                newMessage.References = string.Join("|", references);

                // The source account's own address is used to keep the user out of ReplyAll
                // recipients.
                var accountName = repliedMailAccount.DisplayName ?? string.Empty;
                var accountMailAddress = repliedMailAccount.MailAddress ?? string.Empty;

                if (mailComposeType == MailComposeType.Reply || mailComposeType == MailComposeType.ReplyAll)
                {
                    if (mailComposeType == MailComposeType.Reply)
                    {
                        // Reply answers the Reply-To addresses when there are any, otherwise the
                        // From addresses.
                        if (repliedMessageSummary?.ReplyTo?.Any() == true)
                        {
                            foreach (var validTo in repliedMessageSummary?.ReplyTo ?? Enumerable.Empty<MailMessageSummaryAddress>())
                            {
                                newMessage.Addresses.Add(new MailMessageSummaryAddress
                                {
                                    Type = MailMessageSummaryAddressTypes.To,
                                    Name = validTo.Name,
                                    Address = validTo.Address,
                                });
                            }
                        }
                        else
                        {
                            foreach (var validTo in repliedMessageSummary?.From ?? Enumerable.Empty<MailMessageSummaryAddress>())
                            {
                                newMessage.Addresses.Add(new MailMessageSummaryAddress
                                {
                                    Type = MailMessageSummaryAddressTypes.To,
                                    Name = validTo.Name,
                                    Address = validTo.Address,
                                });
                            }
                        }
                    }
                    else if (mailComposeType == MailComposeType.ReplyAll)
                    {
                        // With Reply-To present, ReplyAll adds those addresses and not the From
                        // ones; otherwise it adds From without the user's own address.
                        if (repliedMessageSummary?.ReplyTo?.Any() == true)
                        {
                            foreach (var to in repliedMessageSummary?.ReplyTo ?? Enumerable.Empty<MailMessageSummaryAddress>())
                            {
                                newMessage.Addresses.Add(new MailMessageSummaryAddress
                                {
                                    Type = MailMessageSummaryAddressTypes.To,
                                    Name = to.Name,
                                    Address = to.Address,
                                });
                            }
                        }
                        else
                        {
                            var addresses = repliedMessageSummary?.From?.Where(a => !MatchEmailAddresses(a.Address, accountMailAddress)) ?? Enumerable.Empty<MailMessageSummaryAddress>();
                            foreach (var from in addresses)
                            {
                                newMessage.Addresses.Add(new MailMessageSummaryAddress
                                {
                                    Type = MailMessageSummaryAddressTypes.To,
                                    Name = from.Name,
                                    Address = from.Address,
                                });
                            }

                            // Self-sent case. Example: a message from and to the user's own
                            // address has both removed by the filters, so the own address is added
                            // back to keep one recipient.
                            if (repliedMessageSummary?.From?.Count() == 1 && repliedMessageSummary?.To?.Count() == 1)
                            {
                                if (new string?[] { repliedMessageSummary?.From?.First()?.Address, repliedMessageSummary?.To?.First()?.Address }
                                    .All(a => MatchEmailAddresses(accountMailAddress, a)))
                                {
                                    newMessage.Addresses.Add(new MailMessageSummaryAddress
                                    {
                                        Type = MailMessageSummaryAddressTypes.To,
                                        Name = accountName,
                                        Address = accountMailAddress,
                                    });
                                }
                            }
                        }
                    }
                }

                // On top of the Reply-To or From recipients, ReplyAll adds the source To and Cc
                // entries except the user's own address, keeping Cc as Cc.
                if (mailComposeType == MailComposeType.ReplyAll)
                {
                    var toAddresses = repliedMessageSummary?.To?.Where(a => !MatchEmailAddresses(a.Address, accountMailAddress)) ?? Enumerable.Empty<MailMessageSummaryAddress>();
                    foreach (var to in toAddresses)
                    {
                        newMessage.Addresses.Add(new MailMessageSummaryAddress
                        {
                            Type = MailMessageSummaryAddressTypes.To,
                            Name = to.Name,
                            Address = to.Address,
                        });
                    }
                    var ccAddresses = repliedMessageSummary?.Cc?.Where(a => !MatchEmailAddresses(a.Address, accountMailAddress)) ?? Enumerable.Empty<MailMessageSummaryAddress>();
                    foreach (var cc in ccAddresses)
                    {
                        newMessage.Addresses.Add(new MailMessageSummaryAddress
                        {
                            Type = MailMessageSummaryAddressTypes.Cc,
                            Name = cc.Name,
                            Address = cc.Address,
                        });
                    }
                }

                // Edit copies the subject, the Message-ID and all To, Cc and Bcc addresses; From
                // and Sender remain those CreateMessage set from the outgoing account.
                if (mailComposeType == MailComposeType.Edit)
                {
                    newMessage.Subject = repliedMessageSummary.Subject;
                    newMessage.MessageId = repliedMessageSummary.MessageId;

                    var toAddresses = repliedMessageSummary?.To ?? Enumerable.Empty<MailMessageSummaryAddress>();
                    foreach (var to in toAddresses)
                    {
                        newMessage.Addresses.Add(new MailMessageSummaryAddress
                        {
                            Type = MailMessageSummaryAddressTypes.To,
                            Name = to.Name,
                            Address = to.Address,
                        });
                    }
                    var ccAddresses = repliedMessageSummary?.Cc ?? Enumerable.Empty<MailMessageSummaryAddress>();
                    foreach (var cc in ccAddresses)
                    {
                        newMessage.Addresses.Add(new MailMessageSummaryAddress
                        {
                            Type = MailMessageSummaryAddressTypes.Cc,
                            Name = cc.Name,
                            Address = cc.Address,
                        });
                    }
                    var bccAddresses = repliedMessageSummary?.Bcc ?? Enumerable.Empty<MailMessageSummaryAddress>();
                    foreach (var bcc in bccAddresses)
                    {
                        newMessage.Addresses.Add(new MailMessageSummaryAddress
                        {
                            Type = MailMessageSummaryAddressTypes.Bcc,
                            Name = bcc.Name,
                            Address = bcc.Address,
                        });
                    }
                }

                // Display cache of To recipients, each shown by name or, when the name is empty,
                // by address.
                newMessage.ToCache = string.Join("; ", newMessage.To?.Select(a => !string.IsNullOrEmpty(a.Name) ? a.Name : a.Address));

                if (mailComposeType == MailComposeType.Reply || mailComposeType == MailComposeType.ReplyAll)
                {
                    var subjectPrefix = "Re: ";
                    // The check uses the trimmed prefix and ignores case. Example: "RE: plan"
                    // stays as it is, while "plan" becomes "Re: plan".
                    if (!repliedMessageSummary.Subject.StartsWith(subjectPrefix.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        newMessage.Subject = subjectPrefix + repliedMessageSummary.Subject;
                    }
                    else
                    {
                        newMessage.Subject = repliedMessageSummary.Subject;
                    }
                }
                else if (mailComposeType == MailComposeType.Forward)
                {
                    var subjectPrefix = "Fwd: ";
                    var subjectPrefix2 = "FW: ";
                    // Subjects already starting with "Fwd:" or "FW:", in any case, are kept;
                    // "report" becomes "Fwd: report". New and Edit skip both branches, and New
                    // keeps its empty subject.
                    if (!repliedMessageSummary.Subject.StartsWith(subjectPrefix.Trim(), StringComparison.OrdinalIgnoreCase)
                        && !repliedMessageSummary.Subject.StartsWith(subjectPrefix2.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        newMessage.Subject = subjectPrefix + repliedMessageSummary.Subject;
                    }
                    else
                    {
                        newMessage.Subject = repliedMessageSummary.Subject;
                    }
                }

                var tempAccount = mailApplication.GetTempAccount<IMailAccount>();
                // Addresses added above still have Id 0, so this inserts them as new rows.
                UpdateSummaryAndAddresses(newMessage, tempAccount);
                result = new(tempAccount.Account, (int)newMessage.Id);
            }
        }

        return result;
    }

    /// <summary>
    /// Creates a temp draft from a data context: the body, attachment metadata and extra headers go
    /// into CreateMessage, then the subject and context addresses are added and persisted, and the
    /// group metadata is saved under the new id.
    /// </summary>
    public AccountItem CreatePrefilledMessage(Account outgoingAccount, MailMessageDataContext dataContext)
    {
        var newMessage = CreateMessage(outgoingAccount, dataContext.Body ?? string.Empty, dataContext.AttachmentMessagePartMetadatas, dataContext.AdditionalHeaders);
        newMessage.Subject = dataContext.Subject;

        // Context addresses are added after the From and Sender entries CreateMessage took from
        // the outgoing account.
        foreach (var address in dataContext.Addresses)
        {
            newMessage.Addresses.Add(new MailMessageSummaryAddress
            {
                Type = address.Type,
                Name = address.Name,
                Address = address.Address,
                SummaryId = newMessage.Id,
            });
        }

        newMessage.ToCache = string.Join("; ", newMessage.To?.Select(a => !string.IsNullOrEmpty(a.Name) ? a.Name : a.Address));

        var tempAccount = mailApplication.GetTempAccount<IMailAccount>();
        UpdateSummaryAndAddresses(newMessage, tempAccount);

        tempAccount.Metadata.SaveAddressGroupMetadatas(newMessage.Id, dataContext.GroupMetadatas);

        return new(tempAccount.Account, (int)newMessage.Id);
    }

    /// <summary>
    /// Returns the text content of the message's Body part, or an empty string when the summary or
    /// its body part is missing.
    /// </summary>
    private string GetMessageBody(IMailAccount mailAccount, ulong messageId)
    {
        string result = string.Empty;
        var msgSum = mailAccount.MailMessages.GetWithAddressesAndParts(messageId);
        if (msgSum != null && msgSum.Body != null)
        {
            result = mailAccount.MessageParts.GetTextMessagePartContent(msgSum.Body.Id);
        }

        return result;
    }

    /// <summary>
    /// Saves the summary first, then each address stamped with the summary id: an address with Id 0
    /// is inserted and any other is updated in place.
    /// </summary>
    private void UpdateSummaryAndAddresses(MailMessageSummary mailMessage, IMailAccount account)
    {
        account.MailMessages.UpdateSummary(mailMessage);

        foreach (var address in mailMessage.Addresses)
        {
            address.SummaryId = mailMessage.Id;
            if (address.Id == 0)
            {
                account.MailMessages.InsertMailAddress(mailMessage.Id, address);
            }
            else
            {
                account.MailMessages.UpdateMailAddress(mailMessage.Id, address);
            }
        }
    }

    /// <summary>
    /// Sets ContainsCalendar when any part matches a configured calendar content type and stops at
    /// the first match; when none match, existing flags are left as they are.
    /// </summary>
    private void SetCalendarFlagIfNeeded(MailMessageSummary mailMessage)
    {
        foreach (var part in mailMessage.MessageParts)
        {
            if (part.MatchAnyMimeType(settings.CalendarContentTypes!))
            {
                mailMessage.ClientFlags |= ClientFlags.ContainsCalendar;
                break;
            }
        }
    }

    /// <summary>
    /// Compares ignoring case with String.Compare; two nulls count as equal.
    /// </summary>
    private bool MatchEmailAddresses(string? address1, string? address2)
    {
        return String.Compare(address1, address2, ignoreCase: true) == 0;
    }

    /// <summary>
    /// Reads the extra headers of a message from its root header part, found as the part whose
    /// PartName is empty. Only fields starting with "X-OSM" are kept; for example "X-OSM-Example:
    /// 1" and "Subject: hi" give one entry. Any failure, including a repeated field name rejected
    /// by ToDictionary, is logged and yields an empty dictionary.
    /// </summary>
    private async Task<Dictionary<string, string>> LoadAdditionalHeadersFromMessageHeaderPartAsync(MailMessageSummary mailMessage, IMailAccount mailAccount)
    {
        var additionalHeaders = new Dictionary<string, string>();
        try
        {
            var headerPart = mailMessage.MessageParts.FirstOrDefault(p => p.PartName == string.Empty);
            if (headerPart != null)
            {
                using var headerStream = await mailAccount.MessageParts.GetHeaderStream(headerPart.Id);
                // Only the header stream is parsed, so the loaded message has headers but no body
                // content.
                using var message = MimeMessage.Load(headerStream);
                additionalHeaders = message.Headers.Where(h => h.Field?.StartsWith("X-OSM") ?? false).ToDictionary(h => h.Field, h => h.Value);
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }

        return additionalHeaders;
    }
}

/*
 * Turns Exchange Web Services email items into MailMessageSummary records and refreshes existing
 * ones. Create and Rebuild take the full path. SetImmutableProperties first gets a MimeMessage,
 * either parsed from the item's raw MIME content or assembled from its transport headers plus a
 * generated body. It then copies the subject, IDs, dates, addresses and message parts, and
 * SetMutableProperties sets the change key and flag bits. Update and UpdateReadFlag touch only the
 * version id and flags, so they are the cheap path for items whose content is already stored.
 * Addresses that Exchange reports in non-SMTP form are swapped for the matching mailbox from the
 * parsed MIME headers.
 */
using System.Text;
using System.Xml.Linq;

using Microsoft.Exchange.WebServices.Data;

using MimeKit;
using System.IO;
using MimeContent = Microsoft.Exchange.WebServices.Data.MimeContent;

using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Exchange.Helpers;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Organizer.Exchange.EntityFactories;

internal class ExchangeMailMessageFactory :
    IMailMessageFactory<EmailMessage>,
    IMailMessageUpdater<EmailMessage>
{
    /// <summary>
    /// Separator placed between recipient display strings in ToCache; for recipients "Ann" and
    /// "bob@x" the cache reads "Ann; bob@x".
    /// </summary>
    private const string AddressCacheDelimiter = "; ";
    private readonly IGlobalSettings settings;
    private readonly ILogger logger;
    private readonly MimeMessageUtils mimeMessageUtils;
    /// <summary>
    /// Supplies the body data that MimeBodyBuilder uses when an item carries no raw MIME content
    /// and the message must be assembled from headers.
    /// </summary>
    private readonly Func<EmailMessage, IMimeEntityData> mimeEntityDataFactory;

    public ExchangeMailMessageFactory(
        IGlobalSettings settings,
        ILogger logger,
        MimeMessageUtils mimeMessageUtils,
        Func<EmailMessage, IMimeEntityData> mimeEntityDataFactory)
    {
        this.settings = settings;
        this.logger = logger;
        this.mimeMessageUtils = mimeMessageUtils;
        this.mimeEntityDataFactory = mimeEntityDataFactory;
    }

    /// <summary>
    /// Builds a new summary in the given folder, with FolderId and RemoteFolderId both starting as
    /// the same value; content properties are filled first, then change key and flags.
    /// </summary>
    public MailMessageSummary Create(
        Account account, ulong folderId, EmailMessage protocolEntity)
    {
        var mailMessage = new MailMessageSummary
        {
            Account = account,
            FolderId = folderId,
            RemoteFolderId = folderId,
        };

        SetImmutableProperties(mailMessage, protocolEntity);
        SetMutableProperties(mailMessage, protocolEntity);
        return mailMessage;
    }

    /// <summary>
    /// Refills an existing summary from scratch. Addresses is cleared because
    /// SetImmutableProperties only appends to it, so skipping the clear would duplicate every
    /// recipient. ClientFlags is not reset here, so ContainsCalendar stays set once added.
    /// </summary>
    public void Rebuild(MailMessageSummary mailMessage, EmailMessage protocolEntity)
    {
        mailMessage.Addresses.Clear();
        mailMessage.MessageParts.Clear();

        SetImmutableProperties(mailMessage, protocolEntity);
        SetMutableProperties(mailMessage, protocolEntity);
    }

    /// <summary>
    /// Refreshes only the change key and flag bits, leaving subject, addresses, dates and parts as
    /// stored.
    /// </summary>
    public void Update(MailMessageSummary mailMessage, EmailMessage protocolEntity)
    {
        SetMutableProperties(mailMessage, protocolEntity);
    }

    /// <summary>
    /// Applies a read-state change on its own: the caller supplies the new version id, and only the
    /// Seen bit is touched, leaving Flagged, Answered, Forwarded and Draft as they were.
    /// </summary>
    public void UpdateReadFlag(MailMessageSummary mailMessage, bool isRead, string versionId)
    {
        UpdateVersionId(mailMessage, versionId);

        if (isRead)
            SetOriginalFlags(mailMessage, MailMessageFlags.Seen);
        else
            ClearOriginalFlags(mailMessage, MailMessageFlags.Seen);
    }

    private void SetMutableProperties(MailMessageSummary mailMessage, EmailMessage protocolEntity)
    {
        UpdateVersionId(mailMessage, protocolEntity.Id.ChangeKey);
        UpdateOriginalFlags(mailMessage, protocolEntity);
    }

    /// <summary>
    /// Bitwise OR adds the given bits and leaves all others intact.
    /// </summary>
    private void SetOriginalFlags(MailMessageSummary mailMessage, MailMessageFlags mailMessageFlags)
    {
        mailMessage.OriginalFlags |= mailMessageFlags;
    }

    /// <summary>
    /// Removes only the given bits; passing Answered | Forwarded drops both at once.
    /// </summary>
    private void ClearOriginalFlags(MailMessageSummary mailMessage, MailMessageFlags mailMessageFlags)
    {
        mailMessage.OriginalFlags &= ~mailMessageFlags;
    }

    private void SetImmutableProperties(MailMessageSummary mailMessage, EmailMessage protocolEntity)
    {
        MimeMessage mimeMessage;

        // Raw MIME content is preferred when it was loaded with the item; otherwise headers and
        // body are reassembled, so address resolution and part metadata still have a message to
        // work on.
        if (protocolEntity.TryGetProperty(ItemSchema.MimeContent, out MimeContent mimeContent))
        {
            mimeMessage = TryLoadMimeMessage(mimeContent);
        }
        else
        {
            mimeMessage = BuildMimeMessageFromHeaders(protocolEntity);
        }

        // The parsed message is disposed at the end of this block, so everything that reads it,
        // part metadata and address resolution, has to happen inside.
        using (mimeMessage)
        {
            mailMessage.Subject = protocolEntity.Subject;
            mailMessage.RemoteId = protocolEntity.Id.ToString();
            // Angle brackets are stripped, so "<id@host>" is stored as "id@host"; a null
            // InternetMessageId stays null.
            mailMessage.MessageId = protocolEntity.InternetMessageId?
                                            .TrimStart('<').TrimEnd('>');
            // References is split on any whitespace, stripped of brackets and joined with '|', so
            // "<a@x>", a line break and "<b@y>" become "a@x|b@y".
            if (!string.IsNullOrEmpty(protocolEntity.References))
            {
                mailMessage.References = string.Join("|",
                    protocolEntity.References.Split([' ', '\t', '\r', '\n'],
                        StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => x.TrimStart('<').TrimEnd('>')));
            }

            UpdateOriginalFlags(mailMessage, protocolEntity);

            mailMessage.Size = (ulong)protocolEntity.Size;

            // The conversation property is read only after TryGetProperty reports it present on
            // the item.
            if (protocolEntity
                    .TryGetProperty(ItemSchema.ConversationId, out ConversationId _))
            {
                mailMessage.ThreadUid = protocolEntity.ConversationId.UniqueId;
            }

            BuildMessageParts(mailMessage, mimeMessage);

            // One part matching a configured calendar content type is enough to mark the message,
            // so the loop stops at the first match.
            foreach (var part in mailMessage.MessageParts)
            {
                if (part.MatchAnyMimeType(settings.CalendarContentTypes))
                {
                    mailMessage.ClientFlags |= ClientFlags.ContainsCalendar;
                    break;
                }
            }

            // Sent time is used when present, otherwise creation time; either goes through
            // GetDateTimeUtc before ToUniversalTime.
            mailMessage.UtcDate =
                GetDateTimeUtc(protocolEntity.TryGetProperty(ItemSchema.DateTimeSent, out DateTime dateTimeSent)
                    ? dateTimeSent
                    : protocolEntity.DateTimeCreated).ToUniversalTime();

            mailMessage.UtcDeliveryDate =
                GetDateTimeUtc(protocolEntity.DateTimeReceived).ToUniversalTime();

            // Converted between the two enums by numeric value.
            mailMessage.Importance = (MailImportance)protocolEntity.Importance;

            mailMessage.InReplyTo = protocolEntity.InReplyTo
                                        ?.TrimStart('<')
                                        .TrimEnd('>');

            // SenderCache holds the From display string, or an empty string when the item has no
            // From address.
            string senderString = string.Empty;

            if (protocolEntity.From != null)
            {
                var fromEntity =
                    CreateMailMessageSummaryAddress(
                        protocolEntity.From,
                        MailMessageSummaryAddressTypes.From,
                        mimeMessage, 0);
                mailMessage.Addresses.Add(fromEntity);
                senderString = fromEntity.ToNameOrAddressString();
            }

            mailMessage.SenderCache = senderString;

            // Sender is stored as its own address row but feeds no cache string; like From, it is
            // matched as position 0.
            if (protocolEntity.Sender != null)
            {
                var senderEntity =
                    CreateMailMessageSummaryAddress(
                        protocolEntity.Sender,
                        MailMessageSummaryAddressTypes.Sender,
                        mimeMessage, 0);
                mailMessage.Addresses.Add(senderEntity);
            }

            var addressesStringBuilder = new System.Text.StringBuilder(100);
            // index counts only non-null To entries. It is the position passed to MIME matching
            // and decides the delimiter: every entry after the first gets "; " before it.
            int index = 0;

            foreach (var toRecipient in protocolEntity.ToRecipients ?? Enumerable.Empty<EmailAddress>())
            {
                if (toRecipient != null)
                {
                    var toEntity =
                        CreateMailMessageSummaryAddress(
                            toRecipient,
                            MailMessageSummaryAddressTypes.To,
                            mimeMessage, index);
                    mailMessage.Addresses.Add(toEntity);

                    if (index > 0)
                    {
                        addressesStringBuilder.Append(AddressCacheDelimiter);
                    }

                    addressesStringBuilder.Append(toEntity.ToNameOrAddressString());
                    index++;
                }
            }

            var addressesString = addressesStringBuilder.ToString();

            mailMessage.ToCache =
                !string.IsNullOrEmpty(addressesString)
                    ? addressesString
                    : string.Empty;

            // Cc, Bcc and Reply-To each keep their own counter starting at zero, so the position
            // passed for matching is relative to that address type.
            int ccIndex = 0;

            foreach (var emailAddress in protocolEntity.CcRecipients ?? Enumerable.Empty<EmailAddress>())
            {
                if (emailAddress != null)
                {
                    var ccEntity =
                        CreateMailMessageSummaryAddress(
                            emailAddress,
                            MailMessageSummaryAddressTypes.Cc, mimeMessage, ccIndex);

                    mailMessage.Addresses.Add(ccEntity);
                    ccIndex++;
                }
            }

            int bccIndex = 0;

            foreach (var emailAddress in protocolEntity.BccRecipients ?? Enumerable.Empty<EmailAddress>())
            {
                if (emailAddress != null)
                {
                    var bccEntity =
                        CreateMailMessageSummaryAddress(
                            emailAddress,
                            MailMessageSummaryAddressTypes.Bcc, mimeMessage, bccIndex);
                    mailMessage.Addresses.Add(bccEntity);
                    bccIndex++;
                }
            }

            int replyToIndex = 0;

            foreach (var emailAddress in protocolEntity.ReplyTo ?? Enumerable.Empty<EmailAddress>())
            {
                if (emailAddress != null)
                {
                    var replyToEntity =
                        CreateMailMessageSummaryAddress(
                            emailAddress,
                            MailMessageSummaryAddressTypes.ReplyTo, mimeMessage, replyToIndex);
                    mailMessage.Addresses.Add(replyToEntity);
                    replyToIndex++;
                }
            }
        }
    }

    /// <summary>
    /// Maps Exchange state onto flag bits. Every bit handled here is either set or cleared, never
    /// left unchanged, so calling this twice gives the same result.
    /// </summary>
    private void UpdateOriginalFlags(
        MailMessageSummary mailMessage, EmailMessage protocolEntity)
    {
        if (protocolEntity.IsRead)
        {
            SetOriginalFlags(mailMessage, MailMessageFlags.Seen);
        }
        else
        {
            ClearOriginalFlags(mailMessage, MailMessageFlags.Seen);
        }

        if (protocolEntity.Flag.FlagStatus == ItemFlagStatus.Flagged)
        {
            SetOriginalFlags(mailMessage, MailMessageFlags.Flagged);
        }
        else
        {
            ClearOriginalFlags(mailMessage, MailMessageFlags.Flagged);
        }

        // The return values are ignored; only the out values are used below.
        protocolEntity.TryGetProperty(
            ExchangeHelper.PR_LAST_VERB_EXECUTED,
            out int prLastVerbExecuted);

        protocolEntity.TryGetProperty(
            ExchangeHelper.PR_LAST_VERB_EXECUTION_TIME,
            out DateTime prLastVerbExecutionTime);

        // Values 102 and 103 set Answered and clear Forwarded, 104 does the reverse, and any other
        // value clears both.
        if (prLastVerbExecuted == 102 ||
            prLastVerbExecuted == 103)
        {
            ClearOriginalFlags(mailMessage, MailMessageFlags.Forwarded);
            SetOriginalFlags(mailMessage, MailMessageFlags.Answered);
        }
        else if (prLastVerbExecuted == 104)
        {
            ClearOriginalFlags(mailMessage, MailMessageFlags.Answered);
            SetOriginalFlags(mailMessage, MailMessageFlags.Forwarded);
        }
        else
        {
            ClearOriginalFlags(mailMessage, MailMessageFlags.Answered | MailMessageFlags.Forwarded);
        }

        // Draft follows IsDraft directly, set or cleared on every call.
        if (protocolEntity.IsDraft)
        {
            SetOriginalFlags(mailMessage, MailMessageFlags.Draft);
        }
        else
        {
            ClearOriginalFlags(mailMessage, MailMessageFlags.Draft);
        }
    }

    private void UpdateVersionId(
        MailMessageSummary mailMessage,
        string versionId)
    {
        mailMessage.RemoteVersionId = versionId;
    }

    /// <summary>
    /// Builds one address row. Single quotes around the display name are trimmed, so "'Ann Lee'"
    /// becomes "Ann Lee"; a null address becomes an empty string and a null name stays null.
    /// </summary>
    private MailMessageSummaryAddress CreateMailMessageSummaryAddress(
        EmailAddress emailAddress,
        MailMessageSummaryAddressTypes type,
        MimeMessage mimeMessage,
        int index)
    {
        var resolvedAddress = emailAddress.Address ?? string.Empty;
        var resolvedName = emailAddress.Name?.Trim('\'');

        // Exchange returns non-SMTP X.500 distinguished names (e.g.
        // "/O=EXCHANGELABS/OU=EXCHANGE ADMINISTRATIVE GROUP ...") for addresses in the
        // same Exchange organisation. Prefer the SMTP address carried in the MIME
        // headers, which Exchange keeps unmodified.
        if (MimeAddressResolver.IsNonSmtpAddress(resolvedAddress) && mimeMessage != null)
        {
            // Type, position and trimmed name are passed to pick the MIME mailbox; when none is
            // found the non-SMTP address is kept and logged.
            var mimeMailbox
                = MimeAddressResolver.FindMimeMailbox(mimeMessage, type, index, resolvedName);

            if (mimeMailbox != null)
            {
                resolvedAddress = mimeMailbox.Address;
            }
            else
            {
                logger.LogInfo(
                    $"ExchangeMailMessageFactory: kept non-SMTP address '{resolvedAddress}'" +
                    $" — no MIME match (type={type})");
            }
        }

        return new MailMessageSummaryAddress()
        {
            Type = type,
            Address = resolvedAddress,
            Name = resolvedName,
        };
    }

    /// <summary>
    /// Parses raw MIME bytes with the character set Exchange reported. Any failure, such as an
    /// unknown charset name or a parse error, is logged and replaced with an empty MimeMessage, so
    /// the caller gets a non-null message.
    /// </summary>
    private MimeMessage TryLoadMimeMessage(MimeContent mimeContent)
    {
        MimeMessage mimeMessage = null;

        try
        {
            var encoding = Encoding.GetEncoding(mimeContent.CharacterSet);

            using (var memoryStream = new MemoryStream(mimeContent.Content))
            {
                mimeMessage =
                    MimeMessage.Load(
                        new ParserOptions()
                        {
                            CharsetEncoding = encoding
                        },
                        memoryStream
                    );
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
            mimeMessage = new MimeMessage();
        }

        return mimeMessage;
    }

    /// <summary>
    /// Fallback when raw MIME is unavailable. Transport headers, if present, are parsed as UTF-8
    /// into a header-only message, and its body is then replaced with one built from the item data;
    /// without headers, the message has only that body.
    /// </summary>
    private MimeMessage BuildMimeMessageFromHeaders(EmailMessage protocolEntity)
    {
        MimeMessage mimeMessage;

        if (protocolEntity.TryGetProperty(
                        ExchangeHelper.PR_TRANSPORT_MESSAGE_HEADERS,
                        out string headers))
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(headers)))
            {
                mimeMessage = MimeMessage.Load(stream);
            }
        }
        else
        {
            mimeMessage = new MimeMessage();
        }

        var mimeBodyBuilder =
            new MimeBodyBuilder(mimeEntityDataFactory(protocolEntity));
        mimeMessage.Body = mimeBodyBuilder.Build();

        return mimeMessage;
    }

    /// <summary>
    /// Part metadata comes from the parsed message; if building it throws, the error is logged and
    /// MessageParts keeps its previous contents, which are empty after Rebuild.
    /// </summary>
    private void BuildMessageParts(MailMessageSummary mailMessage, MimeMessage mimeMessage)
    {
        try
        {
            var messagePartMetadataList
                = mimeMessageUtils.CreateMessagePartMetadatas(mimeMessage).ToList();

            mailMessage.MessageParts
                = messagePartMetadataList.Select(m => m.MessagePart).ToList();
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    /// <summary>
    /// Treats a time of unspecified kind as already UTC and keeps its ticks: 10:00 Unspecified
    /// becomes 10:00 Utc, so the later ToUniversalTime leaves it at 10:00 instead of shifting it by
    /// the local offset. Local and Utc values pass through unchanged.
    /// </summary>
    private DateTime GetDateTimeUtc(DateTime exchangeDateTime)
    {
        var utcDateTime = exchangeDateTime;

        if (exchangeDateTime.Kind == DateTimeKind.Unspecified)
        {
            utcDateTime = new DateTime(exchangeDateTime.Ticks, DateTimeKind.Utc);
        }

        return utcDateTime;
    }
}

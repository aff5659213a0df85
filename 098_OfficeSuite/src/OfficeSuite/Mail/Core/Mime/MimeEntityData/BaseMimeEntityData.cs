/*
 * Abstract base that gathers a mail message's MIME parts, addresses, headers and message metadata,
 * and exposes them as read-only views over protected lists that derived classes fill. Its helpers
 * turn stored MailMessagePart records into MimeKit entities. They pass each part's header and body
 * through the injected decoder and wrap the resulting bytes in a memory stream. An attachment
 * flagged as message/rfc822 is parsed into a nested MimeMessage instead of being kept as raw
 * content.
 */
using System.IO;
using MimeKit;

using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Mime.MimeEntityData;

public abstract class BaseMimeEntityData(IMailMessageContentDecoder mailMessageContentDecoder)
    : IMimeEntityData, IMailBoxAddresses, IMimeMessageData
{
    protected readonly IMailMessageContentDecoder mailMessageContentDecoder = mailMessageContentDecoder;
    protected List<MimeEntity> attachments = [];
    protected List<MimeEntity> linkedResources = [];
    protected List<TextPart> bodies = [];
    protected List<MailboxAddress> from = [];
    protected List<MailboxAddress> to = [];
    protected List<MailboxAddress> cc = [];
    protected List<MailboxAddress> bcc = [];
    protected List<MailboxAddress> replyTo = [];
    private Dictionary<string, string> additionalHeaders = [];

    /// <summary>
    /// Returns true only when both contentId and body are non-empty and the body contains
    /// "cid:&lt;contentId&gt;" or, when messageId is given,
    /// "mid:&lt;messageId&gt;/&lt;contentId&gt;". For example, contentId "img1" matches a body
    /// holding "cid:img1".
    /// </summary>
    protected bool IsInlineAttachmentPresentInBody(string contentId, string body, string messageId = null)
    {
        var isInlineAttachmentPresentInBody = false;
        if (!string.IsNullOrEmpty(contentId) && !string.IsNullOrEmpty(body))
        {
            if (body.Contains($"cid:{contentId}") ||
                (messageId != null && body.Contains($"mid:{messageId}/{contentId}")))
            {
                isInlineAttachmentPresentInBody = true;
            }
        }

        return isInlineAttachmentPresentInBody;
    }

    #region IMimeEntityData

    /// <summary>
    /// These getters hand out the protected lists themselves, so items that derived classes add
    /// later show through to callers.
    /// </summary>
    public IEnumerable<MimeEntity> Attachments { get => attachments; }
    public IEnumerable<MimeEntity> LinkedResources { get => linkedResources; }
    public IEnumerable<TextPart> Bodies { get => bodies; }
    #endregion

    #region IMailBoxAddresses

    public MailboxAddress Sender { get; protected set; }
    public IEnumerable<MailboxAddress> From { get => from; }
    public IEnumerable<MailboxAddress> To { get => to; }
    public IEnumerable<MailboxAddress> Cc { get => cc; }
    public IEnumerable<MailboxAddress> Bcc { get => bcc; }
    public IEnumerable<MailboxAddress> ReplyTo { get => replyTo; }
    public IReadOnlyDictionary<string, string> AdditionalHeaders { get => additionalHeaders; }
    #endregion

    #region IMimeMessageData

    public string MessageId { get; protected set; }
    public string InReplyTo { get; protected set; }
    public IEnumerable<string> References { get; protected set; }
    /// <summary>
    /// Stays Normal unless a derived class sets another importance.
    /// </summary>
    public MessageImportance Importance { get; protected set; } = MessageImportance.Normal;
    public string Subject { get; protected set; }
    #endregion

    /// <summary>
    /// The factory builds the part from the stored media type, content id and file name. Content is
    /// attached only when a header exists; otherwise the part is returned without content.
    /// </summary>
    protected MimeEntity CreateMimeInlineContent(MailMessagePart inlineContent)
    {
        var mimePart = MimeEntityFactory.CreateInlineContentMimePart(
            inlineContent.ContentMediaType,
            inlineContent.ContentMediaSubType,
            inlineContent.ContentId,
            inlineContent.FileName);

        if (inlineContent.Header != null)
        {
            mimePart.Content = inlineContent.Header != null ? new MimeContent(new MemoryStream(mailMessageContentDecoder.GetDecodedContent(inlineContent.Header, inlineContent.Body))) : null;
        }

        return mimePart;
    }

    protected MimeEntity CreateMimeAttachment(MailMessagePart attachment)
    {
        var mimeEntity = MimeEntityFactory.CreateAttachmentMimeEntity(
            attachment.ContentMediaType,
            attachment.ContentMediaSubType,
            attachment.FileName,
            attachment.ContentTransferEncoding);

        // The message/rfc822 flag decides the content path. Without it, the decoded bytes become
        // the MimePart content. With it, the decoded bytes are parsed by MimeMessage.Load into the
        // nested message of a MessagePart.
        if (!attachment.Types.HasFlag(MailMessagePartTypes.MessageRfc822))
        {
            if (attachment.Header != null)
            {
                (mimeEntity as MimePart).Content = attachment.Header != null ? new MimeContent(new MemoryStream(mailMessageContentDecoder.GetDecodedContent(attachment.Header, attachment.Body))) : null;
            }
        }
        else
        {
            if (attachment.Header != null)
            {
                (mimeEntity as MessagePart).Message = attachment.Header != null ? MimeMessage.Load(new MemoryStream(mailMessageContentDecoder.GetDecodedContent(attachment.Header, attachment.Body))) : null;
            }
        }

        return mimeEntity;
    }

    /// <summary>
    /// The stored header bytes are parsed as a whole MIME entity and cast to TextPart, so Header
    /// must be non-null. If a body exists, its raw bytes replace the content without going through
    /// the decoder.
    /// </summary>
    protected TextPart CreateCalendarTextPart(MailMessagePart calendarPart)
    {
        var calendarTextPart = MimeEntity.Load(new MemoryStream(calendarPart.Header.Content)) as TextPart;

        if (calendarPart.Body != null)
        {
            calendarTextPart.Content = new MimeContent(new MemoryStream(calendarPart.Body.Content));
        }

        return calendarTextPart;
    }

    /// <summary>
    /// Assigning by indexer means a repeated key overwrites the earlier value instead of throwing.
    /// </summary>
    protected void AddAdditionalHeader(string key, string value)
    {
        additionalHeaders[key] = value;
    }
}

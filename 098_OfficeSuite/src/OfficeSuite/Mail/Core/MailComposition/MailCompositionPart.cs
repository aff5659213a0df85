/*
 * Holds read-only metadata for one message part used in mail composition, keyed through the base
 * class by account and part id. The second constructor fills it from a stored part by delegating
 * to the first.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Core.MailComposition;

public class MailCompositionPart : AccountMessagePartId
{
    public MailCompositionPart(
        Account account,
        ulong messagePartId,
        string contentId,
        long size,
        string mimeType,
        string fileName,
        MailMessagePartTypes type)
        : base(account, messagePartId)
    {
        ContentId = contentId;
        Size = size;
        MimeType = mimeType;
        FileName = fileName;
        Type = type;
    }

    /// <summary>
    /// Size comes from CalculateContentLength unless recalculateBase64Size is false, then from
    /// ContentLength or 0 when that is null; MimeType joins media type and subtype, so "image" and
    /// "png" give "image/png".
    /// </summary>
    public MailCompositionPart(
        Account account,
        MailMessagePart messagePart,
        bool recalculateBase64Size = true)
        : this(
            account,
            messagePart.Id,
            messagePart.ContentId,
            recalculateBase64Size ? messagePart.CalculateContentLength() : messagePart.ContentLength ?? 0,
            $"{messagePart.ContentMediaType}/{messagePart.ContentMediaSubType}",
            messagePart.FileName,
            messagePart.Types)
    {
    }

    public MailMessagePartTypes Type { get; }

    public string MimeType { get; }

    public string FileName { get; }

    public string ContentId { get; }

    public long Size { get; }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Services;

/// <summary>
/// The MIME parts of an account's messages: the part rows in the account store, their encoded
/// headers and bodies in the part-content store, decoded on the way out.
/// </summary>
internal class MessagePartDataService : IMessagePartDataService
{
    private readonly IMailAccountDbContext mailAccountDbContext;
    private readonly IMailAccountPartContentDbContext partContentDbContext;
    private readonly IMailMessageContentDecoder contentDecoder;
    private readonly IGlobalSettings settings;
    private readonly Func<ICalendarFactory> calendarFactory;

    public MessagePartDataService(IMailAccountDbContext mailAccountDbContext, IMailAccountPartContentDbContext partContentDbContext,
        IMailMessageContentDecoder contentDecoder, IGlobalSettings settings, Func<ICalendarFactory> calendarFactory)
    {
        this.mailAccountDbContext = mailAccountDbContext;
        this.partContentDbContext = partContentDbContext;
        this.contentDecoder = contentDecoder;
        this.settings = settings;
        this.calendarFactory = calendarFactory;
    }

    /// <summary>
    /// Whether the part's body is stored (its one caller asks before downloading the part).
    /// </summary>
    public bool HasContent(ulong messagePartId) =>
        partContentDbContext.MailMessagePartBody.HasContent(MailMessagePartBodyColumn.PartId, messagePartId);

    public void Insert(MailMessagePart part) => mailAccountDbContext.MailMessageParts.Insert(part);

    public void Update(MailMessagePart part) => mailAccountDbContext.MailMessageParts.Update(part);

    public bool AllPartsHaveContent(IEnumerable<ulong> messagePartIds) => mailAccountDbContext.AllPartsHaveContent(messagePartIds);

    public void SavePartWithBodyAndHeader(MailMessagePart messagePart, Stream encodedHeaderStream, Stream encodedBodyStream) =>
        mailAccountDbContext.SavePartWithBodyAndHeader(messagePart, encodedHeaderStream, encodedBodyStream);

    public void UpdatePartBody(MailMessagePart messagePart, Stream encodedBodyStream)
    {
        using (var transaction = partContentDbContext.BeginTransaction())
        {
            partContentDbContext.MailMessagePartBody.DeleteByPartId(messagePart.Id);
            partContentDbContext.MailMessagePartBody.InsertZeroBlob(messagePart.Id, encodedBodyStream.Length);
            partContentDbContext.MailMessagePartBody.OpenWriteableStream(messagePart.Id, stream => encodedBodyStream.CopyTo(stream));
            transaction.Commit();
        }

        messagePart.ContentLength = encodedBodyStream.Length;
        mailAccountDbContext.MailMessageParts.Update(messagePart);
    }

    public void UpdatePartHeader(MailMessagePart messagePart, Stream encodedHeaderStream)
    {
        using (var transaction = partContentDbContext.BeginTransaction())
        {
            partContentDbContext.MailMessagePartHeader.DeleteByPartId(messagePart.Id);
            partContentDbContext.MailMessagePartHeader.InsertZeroBlob(messagePart.Id, encodedHeaderStream.Length);
            partContentDbContext.MailMessagePartHeader.OpenWriteableStream(messagePart.Id, stream => encodedHeaderStream.CopyTo(stream));
            transaction.Commit();
        }
    }

    public long? GetContentLength(ulong messagePartId)
    {
        long? length = null;
        partContentDbContext.MailMessagePartBody.OpenReadOnlyStream(MailMessagePartBodyColumn.PartId, messagePartId, stream => length = stream.Length);
        return length;
    }

    public Task WriteContentAsync(ulong messagePartId, Stream outputStream) =>
        Task.Run(() => GetMessagePartContent(messagePartId, outputStream));

    /// <summary>
    /// The content id is compared without its angle brackets.
    /// </summary>
    public MailMessagePart GetMessagePart(ulong messageId, string contentId)
    {
        var cid = contentId?.Trim('<', '>');
        return GetMessageParts(messageId).FirstOrDefault(part => part.ContentId?.Trim('<', '>') == cid);
    }

    public MailMessagePart GetMessagePart(ulong messagePartId) => mailAccountDbContext.MailMessageParts.Find(messagePartId);

    public IEnumerable<MailMessagePart> GetMessageParts(ulong messageId) =>
        mailAccountDbContext.MailMessageParts.Find(MailMessagePartColumn.SummaryId, messageId);

    public IEnumerable<MailMessagePart> GetCalendarParts(ulong messageId) =>
        mailAccountDbContext.MailMessageParts.GetCalendarParts(messageId, settings.CalendarContentTypes);

    public Task<Stream> GetContentStream(ulong messagePartId) => Task.Run(() =>
    {
        Stream content = new MemoryStream();
        GetMessagePartContent(messagePartId, content);
        content.Position = 0;
        return content;
    });

    public Task<Stream> GetHeaderStream(ulong messagePartId) => Task.Run(() =>
    {
        Stream header = new MemoryStream();
        partContentDbContext.MailMessagePartHeader.OpenReadOnlyStream(messagePartId, stream => stream.CopyTo(header));
        header.Position = 0;
        return header;
    });

    /// <summary>
    /// The part's text (in its charset) parsed by the calendar factory that the account's scope holds.
    /// </summary>
    public ICalendar GetCalendarPartContent(ulong messagePartId)
    {
        var text = GetTextMessagePartContent(messagePartId);
        using (var reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text)), Encoding.UTF8))
        {
            return calendarFactory().Load(reader);
        }
    }

    /// <summary>
    /// The part's content, transfer-decoded; a part with no stored content writes nothing.
    /// </summary>
    public void GetMessagePartContent(ulong messagePartId, Stream outputStream)
    {
        partContentDbContext.GetBodyAndHeaderStreamReadOnly(messagePartId, stream =>
        {
            var content = new MemoryStream();
            stream.CopyTo(content);
            contentDecoder.DecodeStream(content, outputStream);
        });
    }

    public void GetTextMessagePartContent(ulong messagePartId, Stream outputStream, out Encoding encoding)
    {
        encoding = GetEncoding(GetMessagePart(messagePartId)?.ContentCharset);
        GetMessagePartContent(messagePartId, outputStream);
    }

    public string GetTextMessagePartContent(ulong messagePartId)
    {
        using (var content = new MemoryStream())
        {
            GetTextMessagePartContent(messagePartId, content, out var encoding);
            return encoding.GetString(content.ToArray());
        }
    }

    public (MailMessagePartHeader Header, MailMessagePartBody Body) GetPartHeaderAndBody(ulong messagePartId) =>
        (partContentDbContext.MailMessagePartHeader.Find(MailMessagePartHeaderColumn.PartId, messagePartId).FirstOrDefault(),
         partContentDbContext.MailMessagePartBody.Find(MailMessagePartBodyColumn.PartId, messagePartId).FirstOrDefault());

    public ulong? GetFolderIdForMessagePartId(ulong messagePartId)
    {
        var summaryId = GetMessagePart(messagePartId)?.SummaryId;
        return summaryId == null ? null : mailAccountDbContext.MailMessageSummaries.Find(summaryId.Value)?.FolderId;
    }

    /// <summary>
    /// The part's charset, or UTF-8 where it names none or one this system does not know.
    /// </summary>
    private static Encoding GetEncoding(string charset)
    {
        try
        {
            return string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset);
        }
        catch (ArgumentException)
        {
            return Encoding.UTF8;
        }
    }
}

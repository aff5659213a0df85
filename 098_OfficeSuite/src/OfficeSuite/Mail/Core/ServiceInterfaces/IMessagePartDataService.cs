/*
 * Declares access to stored message parts: inserting and updating parts with encoded header and
 * body streams, checking whether content exists and how long it is, and reading it back as
 * streams, text or calendar data. Synchronous calls and Task-returning ones are mixed.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Mail.Core.ServiceInterfaces;

public interface IMessagePartDataService
{
    bool HasContent(ulong messagePartId);

    void Insert(MailMessagePart part);

    void Update(MailMessagePart part);

    bool AllPartsHaveContent(IEnumerable<ulong> messagePartIds);

    void SavePartWithBodyAndHeader(MailMessagePart messagePart, Stream encodedHeaderStream, Stream encodedBodyStream);

    void UpdatePartBody(MailMessagePart messagePart, Stream encodedBodyStream);

    void UpdatePartHeader(MailMessagePart messagePart, Stream encodedHeaderStream);

    /// <summary>
    /// The length is nullable, so callers must handle a null result.
    /// </summary>
    long? GetContentLength(ulong messagePartId);

    Task WriteContentAsync(ulong messagePartId, Stream outputStream);

    /// <summary>
    /// In this overload the ulong is a message id paired with a content id; the single-argument
    /// overload below takes a part id instead.
    /// </summary>
    MailMessagePart GetMessagePart(ulong messageId, string contentId);

    MailMessagePart GetMessagePart(ulong messagePartId);

    IEnumerable<MailMessagePart> GetMessageParts(ulong messageId);

    IEnumerable<MailMessagePart> GetCalendarParts(ulong messageId);

    Task<Stream> GetContentStream(ulong messagePartId);

    Task<Stream> GetHeaderStream(ulong messagePartId);

    ICalendar GetCalendarPartContent(ulong messagePartId);

    void GetMessagePartContent(ulong messagePartId, Stream outputStream);

    /// <summary>
    /// Writes the text into the caller's stream and reports its encoding through the out parameter;
    /// the overload below returns the text as a string.
    /// </summary>
    void GetTextMessagePartContent(ulong messagePartId, Stream outputStream, out Encoding encoding);

    string GetTextMessagePartContent(ulong messagePartId);

    (MailMessagePartHeader Header, MailMessagePartBody Body) GetPartHeaderAndBody(ulong messagePartId);

    ulong? GetFolderIdForMessagePartId(ulong messagePartId);
}

/*
 * Extends the observable part repository with checks for an HTML or plain-text body part, a lookup
 * of calendar parts by MIME types, and copying of parts to a new summary id.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.RepositoryInterfaces;

public interface IMailMessagePartRepository : IObservableDataRepository<MailMessagePart, MailMessagePartColumn>
{
   bool HasHtmlBodyPart(ulong messageId);

   bool HasTextPlainBodyPart(ulong messageId);

   /// <summary>
   /// calendarMimeTypes is an array of string arrays, so each entry can hold several strings.
   /// </summary>
   IEnumerable<MailMessagePart> GetCalendarParts(ulong messageSummaryId, string[][] calendarMimeTypes);

   IReadOnlyList<ulong> Copy(IReadOnlyList<ulong> mailMessageSummaryIds, ulong newSummaryId);

   IReadOnlyList<ulong> Copy<TTarget>(TTarget attachedDatabase, IReadOnlyList<ulong> mailMessageSummaryIds, ulong newSummaryId) where TTarget : IAttachTarget;
}

/*
 * Lists the columns of a stored message part, each a single bit from 1 << 0 to 1 << 13 and tagged
 * with its value type. Most columns hold MIME header values as strings, and Types holds a
 * MailMessagePartTypes value.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.Entities;

#nullable disable

public enum MailMessagePartColumn
{
   [ColumnType(typeof(ulong))]
   Id = 1 << 0,

   [ColumnType(typeof(string))]
   PartName = 1 << 1,

   [ColumnType(typeof(string))]
   ContentDisposition = 1 << 2,

   [ColumnType(typeof(string))]
   FileName = 1 << 3,

   [ColumnType(typeof(string))]
   ContentMd5 = 1 << 4,

   [ColumnType(typeof(string))]
   ContentTransferEncoding = 1 << 5,

   [ColumnType(typeof(string))]
   ContentCharset = 1 << 6,

   [ColumnType(typeof(string))]
   ContentMediaType = 1 << 7,

   [ColumnType(typeof(string))]
   ContentMediaSubType = 1 << 8,

   [ColumnType(typeof(string))]
   ContentId = 1 << 9,

   /// <summary>
   /// Nullable, so a part row can have no length stored.
   /// </summary>
   [ColumnType(typeof(long?))]
   ContentLength = 1 << 10,

   [ColumnType(typeof(MailMessagePartTypes))]
   Types = 1 << 11,

   [ColumnType(typeof(string))]
   ContentLocation = 1 << 12,

   /// <summary>
   /// Nullable, so a part row need not reference a summary.
   /// </summary>
   [ColumnType(typeof(ulong?))]
   SummaryId = 1 << 13,
}

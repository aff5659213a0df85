/*
 * Lists the columns of an address tied to a summary. Type holds a MailMessageSummaryAddressTypes
 * value, and SummaryId links the row to its summary.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.Entities;

#nullable disable

public enum MailMessageSummaryAddressColumn
{
   [ColumnType(typeof(ulong))]
   Id = 1 << 0,

   [ColumnType(typeof(MailMessageSummaryAddressTypes))]
   Type = 1 << 1,

   [ColumnType(typeof(string))]
   Address = 1 << 2,

   [ColumnType(typeof(string))]
   Name = 1 << 3,

   [ColumnType(typeof(ulong))]
   SummaryId = 1 << 4,
}

/*
 * Lists the columns of a key/value metadata row, with EntityId linking the pair to its entity.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.Entities;

#nullable disable

public enum MailMessageSummaryMetadataColumn
{
   [ColumnType(typeof(ulong))]
   Id = 1 << 0,

   [ColumnType(typeof(string))]
   Key = 1 << 1,

   [ColumnType(typeof(string))]
   Value = 1 << 2,

   [ColumnType(typeof(ulong))]
   EntityId = 1 << 3,
}

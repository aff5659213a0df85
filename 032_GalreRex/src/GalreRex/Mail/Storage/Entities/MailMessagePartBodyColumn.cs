/*
 * Lists the columns of a stored part body: its id, the owning part id and binary content.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.Entities;

#nullable disable

public enum MailMessagePartBodyColumn
{
   [ColumnType(typeof(ulong))]
   Id = 1 << 0,

   [ColumnType(typeof(ulong))]
   PartId = 1 << 1,

   [ColumnType(typeof(byte[]))]
   Content = 1 << 2
}

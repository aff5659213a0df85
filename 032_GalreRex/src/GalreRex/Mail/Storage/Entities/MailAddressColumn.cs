/*
 * Lists the columns of a stored mail address, each a single bit and tagged with its value type.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.Entities;

#nullable disable

public enum MailAddressColumn
{
   [ColumnType(typeof(ulong))]
   Id = 1 << 0,

   [ColumnType(typeof(string))]
   Address = 1 << 1,

   [ColumnType(typeof(string))]
   Name = 1 << 2,

   [ColumnType(typeof(bool))]
   IsDeleted = 1 << 3
}

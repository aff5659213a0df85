/*
 * Lists the columns of a stored content translation for a summary: language, active flag, subject
 * and binary content.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.Entities;

#nullable disable

public enum MailMessageContentTranslationColumn
{
   [ColumnType(typeof(ulong))]
   Id = 1 << 0,

   [ColumnType(typeof(ulong))]
   SummaryId = 1 << 1,

   [ColumnType(typeof(string))]
   Language = 1 << 2,

   [ColumnType(typeof(bool))]
   IsActive = 1 << 3,
   
   [ColumnType(typeof(string))]
   Subject = 1 << 4,
   
   [ColumnType(typeof(byte[]))]
   Content = 1 << 5,
}

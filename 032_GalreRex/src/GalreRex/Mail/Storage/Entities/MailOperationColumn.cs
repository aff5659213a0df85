/*
 * Lists the columns of a stored mail operation. MessageIds is a single string column, and the
 * source, destination and old-parent ids are nullable, so a row can leave them empty.
 */
using OfficeSuite.Mail.Storage.Enums;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.Entities;

public enum MailOperationColumn
{
   [ColumnType(typeof(ulong))]
   Id = 1 << 0,
   
   [ColumnType(typeof(ulong))]
   FolderId = 1 << 1,
   
   [ColumnType(typeof(string))]
   MessageIds = 1 << 2,
   
   [ColumnType(typeof(OperationTypes))]
   OperationType = 1 << 3,
   
   [ColumnType(typeof(ulong?))]
   SourceFolderId = 1 << 4,
   
   [ColumnType(typeof(ulong?))]
   DestinationFolderId = 1 << 5,
   
   [ColumnType(typeof(string))]
   Name = 1 << 6,
   
   [ColumnType(typeof(string))]
   OldName = 1 << 7,
   
   [ColumnType(typeof(ulong?))]
   OldParentId = 1 << 8
}

/*
 * Lists the columns of a stored folder, each tagged through ColumnType with the type its values
 * carry. Every value is a distinct single bit from 1 << 0 to 1 << 15, so columns can be OR-ed into
 * a set even though the enum has no Flags attribute.
 */
using System;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.Entities;

#nullable disable

public enum FolderColumn
{
   [ColumnType(typeof(ulong))]
   Id = 1 << 0,

   /// <summary>
   /// Nullable, so a folder row can have no parent id.
   /// </summary>
   [ColumnType(typeof(ulong?))]
   ParentFolderId = 1 << 1,

   [ColumnType(typeof(string))]
   Name = 1 << 2,

   [ColumnType(typeof(long))]
   UidValidity = 1 << 3,

   [ColumnType(typeof(bool))]
   Local = 1 << 4,

   [ColumnType(typeof(MailFolderAttributes))]
   FolderAttributes = 1 << 5,

   [ColumnType(typeof(FolderFlags))]
   FolderFlags = 1 << 6,

   [ColumnType(typeof(long))]
   HighestModSeq = 1 << 7,

   [ColumnType(typeof(string))]
   RemoteName = 1 << 8,

   [ColumnType(typeof(bool))]
   IsNamespace = 1 << 9,
   
   [ColumnType(typeof(bool))]
   IsExpanded = 1 << 10,

   /// <summary>
   /// Nullable, so a folder row can hold no sync date.
   /// </summary>
   [ColumnType(typeof(DateTime?))]
   LastSyncDateUtc = 1 << 11,

   [ColumnType(typeof(string))]
   RemoteId = 1 << 12,

   [ColumnType(typeof(string))]
   RemoteVersionId = 1 << 13,

   [ColumnType(typeof(ulong))]
   SubfoldersCount = 1 << 14,

   [ColumnType(typeof(ulong))]
   UnreadCount = 1 << 15,
}

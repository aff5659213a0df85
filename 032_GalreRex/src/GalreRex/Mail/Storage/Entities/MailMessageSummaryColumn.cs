/*
 * Lists the 24 columns of a stored message summary. Each one is a distinct bit from 1 << 0 to 1 <<
 * 23 and is tagged through ColumnType with the type its values carry.
 */
using System;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.Entities;

#nullable disable

public enum MailMessageSummaryColumn
{
   [ColumnType(typeof(ulong))]
   Id = 1 << 0,

   [ColumnType(typeof(bool))]
   Append = 1 << 1,

   [ColumnType(typeof(ulong?))]
   CopyOf = 1 << 2,

   [ColumnType(typeof(string))]
   RemoteId = 1 << 3,

   [ColumnType(typeof(string))]
   MessageId = 1 << 4,

   [ColumnType(typeof(string))]
   References = 1 << 5,

   [ColumnType(typeof(string))]
   InReplyTo = 1 << 6,

   [ColumnType(typeof(string))]
   ContentPreview = 1 << 7,

   [ColumnType(typeof(ulong))]
   FolderId = 1 << 8,

   [ColumnType(typeof(ulong))]
   RemoteFolderId = 1 << 9,

   [ColumnType(typeof(string))]
   Subject = 1 << 10,

   [ColumnType(typeof(string))]
   SenderCache = 1 << 11,

   [ColumnType(typeof(string))]
   ToCache = 1 << 12,

   [ColumnType(typeof(DateTime))]
   UtcDate = 1 << 13,

   [ColumnType(typeof(DateTime))]
   UtcDeliveryDate = 1 << 14,

   [ColumnType(typeof(MailImportance))]
   Importance = 1 << 15,

   [ColumnType(typeof(ulong))]
   Size = 1 << 16,

   /// <summary>
   /// Flags are stored as two columns, the MailMessageFlags value in OriginalFlags and a separate
   /// int in ModifiedFlagsBits, rather than as one combined value.
   /// </summary>
   [ColumnType(typeof(MailMessageFlags))]
   OriginalFlags = 1 << 17,

   [ColumnType(typeof(int))]
   ModifiedFlagsBits = 1 << 18,

   [ColumnType(typeof(int))]
   AttachmentsCount = 1 << 19,

   [ColumnType(typeof(ClientFlags))]
   ClientFlags = 1 << 20,

   [ColumnType(typeof(string))]
   ThreadUid = 1 << 21,

   /// <summary>
   /// Nullable, so summaries without this id store null.
   /// </summary>
   [ColumnType(typeof(ulong?))]
   GmailMessageId = 1 << 22,

   /// <summary>
   /// The underlying type is int, so new columns stay positive up to 1 &lt;&lt; 30, while 1
   /// &lt;&lt; 31 would give a negative value.
   /// </summary>
   [ColumnType(typeof(string))]
   RemoteVersionId = 1 << 23
}

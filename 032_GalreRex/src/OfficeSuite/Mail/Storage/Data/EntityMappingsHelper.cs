/*
 * Fills storage entities from rows that the mail database's data readers return, with one method
 * for each entity type. Most methods look up columns by name and unbox integers as long before
 * narrowing them. They turn DBNull into null for text, blobs and nullable numbers, then finish
 * with ResetNewAndDirtyProperties so the entity starts as an existing row with no changes.
 * MapMailMessageSummaryLight reads by column position instead, and the two cache mappers skip the
 * reset step. Callers create the entity and pass in a reader already positioned on a row; none of
 * these methods calls Read.
 */
using System.Data;

using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage.Data
{
    internal static class EntityMappingsHelper
    {
        internal static void MapMailMessageSummary(IDataRecord record, MailMessageSummary entity)
        {
            // The code expects integer columns to arrive boxed as long, so each is unboxed to long
            // first and then narrowed. For a stored 42, record["Id"] holds a boxed 42L, (long)
            // gives 42 and (int) gives 42, whereas casting the object straight to int would throw
            // InvalidCastException. The narrowing runs unchecked by default in C#.
            entity.Id = (int)(long)record["Id"];
            entity.FolderId = (int)(long)record["FolderId"];
            entity.RemoteFolderId = (int)(long)record["RemoteFolderId"];
            // For nullable text columns, DBNull becomes null and anything else is cast to string,
            // which throws if the column holds a value that is not text.
            entity.Subject = record["Subject"] != System.DBNull.Value ? (string)record["Subject"] : null;
            entity.SenderCache = record["SenderCache"] != System.DBNull.Value ? (string)record["SenderCache"] : null;
            entity.ToCache = record["ToCache"] != System.DBNull.Value ? (string)record["ToCache"] : null;
            // Bool columns are unboxed directly, so a NULL here throws InvalidCastException rather
            // than mapping to false.
            entity.Append = (bool)record["Append"];
            // The DBNull test runs first because DBNull cannot be unboxed to long?. A boxed long
            // unboxes to long? and then converts to int?.
            entity.CopyOf = (record["CopyOf"] == System.DBNull.Value) ? (int?)null : (int?)(long?)record["CopyOf"];
            entity.UtcDate = (System.DateTime)record["UtcDate"];
            entity.UtcDeliveryDate = (System.DateTime)record["UtcDeliveryDate"];
            entity.IsReply = (bool)record["IsReply"];
            entity.InReplyTo = record["InReplyTo"] != System.DBNull.Value ? (string)record["InReplyTo"] : null;
            // The explicit conversion from long to the enum keeps any number, including one with
            // no named member; nothing checks the value here.
            entity.Importance = (Common.Enums.MailImportance)(long)record["Importance"];
            entity.Size = (record["Size"] == System.DBNull.Value) ? (long?)null : (long?)record["Size"];
            entity.UniqueId = (long)record["UniqueId"];
            entity.MessageId = record["MessageId"] != System.DBNull.Value ? (string)record["MessageId"] : null;
            entity.Pop3Uid = record["Pop3Uid"] != System.DBNull.Value ? (string)record["Pop3Uid"] : null;
            entity.OriginalFlags = (Common.Enums.MailMessageFlags)(long)record["OriginalFlags"];
            entity.ModifiedFlagsBits = (int)(long)record["ModifiedFlagsBits"];
            entity.ContentPreview = record["ContentPreview"] != System.DBNull.Value ? (string)record["ContentPreview"] : null;
            entity.AttachmentsCountCache = (int)(long)record["AttachmentsCountCache"];
            // Runs only after every column is assigned, so the entity is marked as not new and
            // keeps no record of the assignments above.
            ResetNewAndDirtyProperties(entity);
            // Assigned after the reset, so OldFolderId holds the folder id the row was loaded
            // with, even if FolderId is later set to something else.
            entity.OldFolderId = entity.FolderId;
        }

        /// <summary>
        /// Reads by ordinal, so the query feeding it must return its columns in exactly this order:
        /// 0 Id, 1 FolderId, 2 Subject, 3 SenderCache, 4 ToCache, 5 OriginalFlags, 6
        /// ModifiedFlagsBits, 7 UtcDeliveryDate, 8 AttachmentsCountCache. It uses the reader's
        /// typed getters instead of unboxing by name, and the entity, typed by an interface, is not
        /// passed to the reset step.
        /// </summary>
        internal static void MapMailMessageSummaryLight(IDataRecord record, IMailMessageSummaryLight entity)
        {
            entity.Id = record.GetInt32(0);
            entity.FolderId = record.GetInt32(1);
            entity.Subject = record.GetString(2);
            entity.SenderCache = record.GetString(3);
            entity.ToCache = record.GetString(4);
            entity.OriginalFlags = (Common.Enums.MailMessageFlags)record.GetInt32(5);
            entity.ModifiedFlagsBits = record.GetInt32(6);
            entity.UtcDeliveryDate = record.GetDateTime(7);
            entity.AttachmentsCountCache = record.GetInt32(8);
        }

        internal static void MapAccount(IDataRecord record, Account entity)
        {
            entity.Id = (int)(long)record["Id"];
            // Guid is cast without a DBNull check, so this mapper expects the column to be filled.
            entity.Guid = (string)record["Guid"];
            ResetNewAndDirtyProperties(entity);
        }

        /// <summary>
        /// Wraps the raw column value in a SingleColumnIntCollection by handing its text form to
        /// SerializedValue; turning that text into ids is left to the collection. Because of
        /// ToString, the column may arrive as any type.
        /// </summary>
        private static SingleColumnIntCollection MapMessageIds(object messageIdsColumnValue)
        {
            var result = new SingleColumnIntCollection();

            result.SerializedValue = messageIdsColumnValue.ToString();

            return result;
        }

        internal static void MapMailOperation(IDataRecord record, MailOperation entity)
        {
            entity.Id = (int)(long)record["Id"];
            entity.FolderId = (int)(long)record["FolderId"];
            // MessageIds stays null when the column is NULL; otherwise it gets a new collection
            // built from the column's text.
            entity.MessageIds = record["MessageIds"] != System.DBNull.Value ? MapMessageIds(record["MessageIds"]) : null;
            entity.OperationType = (Storage.Enums.OperationTypes)(long)record["OperationType"];
            // In each nullable id, the DBNull branch gives null and the other branch's int
            // converts implicitly to int?.
            entity.SourceFolderId = (record["SourceFolderId"] == System.DBNull.Value) ? (int?)null : (int)(long)record["SourceFolderId"];
            entity.DestinationFolderId = (record["DestinationFolderId"] == System.DBNull.Value) ? (int?)null : (int)(long)record["DestinationFolderId"];
            entity.Name = record["Name"] != System.DBNull.Value ? (string)record["Name"] : null;
            entity.OldName = record["OldName"] != System.DBNull.Value ? (string)record["OldName"] : null;
            entity.OldParentId = (record["OldParentId"] == System.DBNull.Value) ? (int?)null : (int)(long)record["OldParentId"];
            ResetNewAndDirtyProperties(entity);
        }

        internal static void MapMailAddress(IDataRecord record, MailAddress entity)
        {
            entity.Id = (int)(long)record["Id"];
            entity.Address = record["Address"] != System.DBNull.Value ? (string)record["Address"] : null;
            entity.Name = record["Name"] != System.DBNull.Value ? (string)record["Name"] : null;
            ResetNewAndDirtyProperties(entity);
        }

        internal static void MapFailedOutboxMessage(IDataRecord record, FailedOutboxMessage entity)
        {
            entity.Id = (int)(long)record["Id"];
            ResetNewAndDirtyProperties(entity);
        }

        internal static void MapMailMessagePartBody(IDataRecord record, Entities.MailMessagePartBody entity)
        {
            entity.Id = (int)(long)record["Id"];
            // Blob content is unboxed as byte[]; NULL gives null content, not an empty array.
            entity.Content = record["Content"] != System.DBNull.Value ? (byte[])record["Content"] : null;
            ResetNewAndDirtyProperties(entity);
        }

        internal static void MapMailMessagePartHeader(IDataRecord record, Entities.MailMessagePartHeader entity)
        {
            entity.Id = (int)(long)record["Id"];
            entity.Content = record["Content"] != System.DBNull.Value ? (byte[])record["Content"] : null;
            ResetNewAndDirtyProperties(entity);
        }

        internal static void MapFolder(IDataRecord record, Folder entity)
        {
            entity.Id = (int)(long)record["Id"];
            entity.ParentFolderId = (record["ParentFolderId"] == System.DBNull.Value) ? (int?)null : (int)(long)record["ParentFolderId"];
            entity.Name = record["Name"] != System.DBNull.Value ? (string)record["Name"] : null;
            entity.UidValidity = (long)record["UidValidity"];
            entity.Local = (bool)record["Local"];
            entity.FolderAttributes = (Common.Enums.MailFolderAttributes)(long)record["FolderAttributes"];
            entity.FolderFlags = (Common.Enums.FolderFlags)(long)record["FolderFlags"];
            entity.HighestModSeq = (long)record["HighestModSeq"];
            entity.RemoteName = record["RemoteName"] != System.DBNull.Value ? (string)record["RemoteName"] : null;
            entity.IsNamespace = (bool)record["IsNamespace"];
            // UnreadCount and HasSubfolders are treated as optional: when GetOrdinal reports a
            // negative index, they fall back to 0 and false.
            entity.UnreadCount = record.GetOrdinal("UnreadCount") >= 0 ? (int)(long)record["UnreadCount"] : 0;
            entity.HasSubfolders = record.GetOrdinal("HasSubfolders") >= 0 ? (bool)record["HasSubfolders"] : false;
            ResetNewAndDirtyProperties(entity);
        }

        internal static void MapMailMessagePart(IDataRecord record, MailMessagePart entity)
        {
            entity.Id = (int)(long)record["Id"];
            entity.PartName = record["PartName"] != System.DBNull.Value ? (string)record["PartName"] : null;
            entity.ContentDisposition = record["ContentDisposition"] != System.DBNull.Value ? (string)record["ContentDisposition"] : null;
            entity.FileName = record["FileName"] != System.DBNull.Value ? (string)record["FileName"] : null;
            entity.ContentMd5 = record["ContentMd5"] != System.DBNull.Value ? (string)record["ContentMd5"] : null;
            entity.ContentTransferEncoding = record["ContentTransferEncoding"] != System.DBNull.Value ? (string)record["ContentTransferEncoding"] : null;
            entity.ContentCharset = record["ContentCharset"] != System.DBNull.Value ? (string)record["ContentCharset"] : null;
            entity.ContentMediaType = record["ContentMediaType"] != System.DBNull.Value ? (string)record["ContentMediaType"] : null;
            entity.ContentMediaSubType = record["ContentMediaSubType"] != System.DBNull.Value ? (string)record["ContentMediaSubType"] : null;
            entity.ContentLength = (record["ContentLength"] == System.DBNull.Value) ? (int?)null : (int)(long)record["ContentLength"];
            entity.ContentLocation = record["ContentLocation"] != System.DBNull.Value ? (string)record["ContentLocation"] : null;
            entity.ContentId = record["ContentId"] != System.DBNull.Value ? (string)record["ContentId"] : null;
            // A NULL SummaryId is mapped to null, matching the nullable property.
            entity.SummaryId = (record["SummaryId"] == System.DBNull.Value) ? (int?)null : (int)(long)record["SummaryId"];
            ResetNewAndDirtyProperties(entity);
        }

        /// <summary>
        /// Unlike the other name-based mappers, this one and MapSubfoldersCache do not call
        /// ResetNewAndDirtyProperties and only copy their two columns.
        /// </summary>
        internal static void MapUnreadCountCache(IDataRecord record, UnreadCountCache entity)
        {
            entity.Id = (int)(long)record["Id"];
            entity.UnreadCount = (int)(long)record["UnreadCount"];
        }

        internal static void MapSubfoldersCache(IDataRecord record, SubfoldersCache entity)
        {
            entity.Id = (int)(long)record["Id"];
            entity.HasSubfolders = (bool)record["HasSubfolders"];
        }

        internal static void MapMailMessageSummaryAddress(IDataRecord record, MailMessageSummaryAddress entity)
        {
            entity.Id = (int)(long)record["Id"];
            entity.Type = (Common.Enums.MailMessageSummaryAddressTypes)(long)record["Type"];
            entity.Address = record["Address"] != System.DBNull.Value ? (string)record["Address"] : null;
            entity.Name = record["Name"] != System.DBNull.Value ? (string)record["Name"] : null;
            // Here SummaryId is unboxed without a DBNull check, so it must be present, unlike the
            // nullable SummaryId in MapMailMessagePart.
            entity.SummaryId = (int)(long)record["SummaryId"];
            ResetNewAndDirtyProperties(entity);
        }

        internal static void MapApplicationSetting(IDataRecord record, ApplicationSetting entity)
        {
            entity.Id = (int)(long)record["Id"];
            // Key is cast without a DBNull check, so only Value may be NULL in this mapper and in
            // MapAccountSetting.
            entity.Key = (string)record["Key"];
            entity.Value = record["Value"] != System.DBNull.Value ? (string)record["Value"] : null;
            ResetNewAndDirtyProperties(entity);
        }

        internal static void MapAccountSetting(IDataRecord record, AccountSetting entity)
        {
            entity.Id = (int)(long)record["Id"];
            entity.Key = (string)record["Key"];
            entity.Value = record["Value"] != System.DBNull.Value ? (string)record["Value"] : null;
            ResetNewAndDirtyProperties(entity);
        }
        
        /// <summary>
        /// Takes any BaseDbEntity and marks it as already existing, then clears its dirty-property
        /// record so that property assignments made during mapping are not left behind as pending
        /// changes.
        /// </summary>
        private static void ResetNewAndDirtyProperties(BaseDbEntity entity)
        {
            entity.IsNew = false;
            entity.ResetDirtyProperties();
        }
    }
}

/*
 * Builds, once per process, the table-and-column mapping for each mail storage entity type. The
 * mappings are kept as a static list of EntityMapping objects, created in the static constructor
 * and read through the Mappings property. Each EntityMapping pairs an entity type with a table
 * name and a list of property descriptors. Each descriptor names a column and carries a Set
 * delegate that writes a value into an entity and a Get delegate that reads it back. The
 * descriptor class chosen for a column fixes how its value is typed, and enum properties are cast
 * in Set from the descriptor's numeric value. Several entity types can share one table, each
 * listing only the columns it uses.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Enums;
using OfficeSuite.Mail.Storage.Mappings;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Mappings;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Mappings;

namespace OfficeSuite.Mail.Storage.Data
{
    /// <summary>
    /// Has no instance members and all its data is static, so an instance gives access to nothing
    /// beyond the static Mappings property.
    /// </summary>
    public class MailEntityMappingsDefinitions
    {
        /// <summary>
        /// Backing list for Mappings, assigned only by the static constructor and never reassigned
        /// by the code here. Its element order is the declaration order of the initializer below,
        /// and that is the order callers get when they enumerate Mappings.
        /// </summary>
        static List<EntityMapping> mappings;
        /// <summary>
        /// Returns the list itself, typed as IEnumerable rather than copied, so every read yields
        /// the same instance in the same order. Nothing here looks up a mapping by type. A caller
        /// that needs the mapping for one entity has to search the sequence, for example by
        /// comparing EntityType. A type listed twice would then be matched by whichever entry the
        /// caller's search reaches first.
        /// </summary>
        public static IEnumerable<EntityMapping> Mappings => mappings;
        /// <summary>
        /// The runtime runs a static constructor at most once, before the first access to Mappings,
        /// so the list is fully built before any caller can see it. If any object initializer or
        /// lambda creation in this block throws, the type fails to initialize. Every later access
        /// to Mappings then raises TypeInitializationException instead of returning a partial list.
        /// </summary>
        static MailEntityMappingsDefinitions()
        {
            // Fourteen mappings are built here, one per entity type, with EntityType always
            // matching the generic argument. Enum properties such as Importance, OriginalFlags,
            // OperationType, FolderAttributes, FolderFlags and Type are stored through Int
            // descriptors and cast back to the enum in Set. ClientFlags is handled the same way
            // through a ULong descriptor. Collection properties are read through SerializedValue.
            // References uses ?. so a null collection reads as null, while MessageIds on
            // MailOperation is dereferenced directly and so must be non-null when Get runs. Binary
            // Content columns use ReferenceTypePropertyDescriptor with byte[].
            mappings = new List<EntityMapping>()
            {
                new EntityMapping<IMailMessageSummaryLight>()
                {
                    // Three mappings point at the same MailMessageSummary table: this interface,
                    // MailMessageSummaryLight and MailMessageSummary. Each lists a different
                    // subset of its columns. This one has 13 columns and omits RemoteFolderId and
                    // GmailMessageId, which the light class adds for 15. The full summary reaches
                    // 25 by adding Append, CopyOf, UtcDate, IsReply, InReplyTo, UniqueId,
                    // MessageId, References, Pop3Uid and ContentPreview. Adding or renaming a
                    // column of this table therefore means checking all three lists, since each
                    // keeps its own copy of the shared column names and accessors.
                    EntityType = typeof(IMailMessageSummaryLight),
                    Table = "MailMessageSummary",
                    PropertyMappings = new List<IPropertyDescriptor>()
                    {
                        new IntPropertyDescriptor<IMailMessageSummaryLight>()
                        {
                            // Unlike the other mappings, this one declares Id through a plain
                            // IntPropertyDescriptor instead of IdPropertyDescriptor. Every
                            // descriptor in this block also sets Index explicitly, counting 0 for
                            // Id up to 12 for ThreadUid in declaration order, while no other
                            // mapping sets Index at all. A column inserted into this list would
                            // need its Index value chosen to fit that sequence. For example,
                            // placing one after Subject at 2 would make it 3 and push each later
                            // value up by one.
                            Name = "Id",
                            Set = (e, v) => e.Id = v,
                            Get = e => e.Id,
                            Index = 0
                        },
                        new IntPropertyDescriptor<IMailMessageSummaryLight>()
                        {
                            Name = "FolderId",
                            Set = (e, v) => e.FolderId = v,
                            Get = e => e.FolderId,
                            Index = 1
                        },
                        new StringPropertyDescriptor<IMailMessageSummaryLight>()
                        {
                            Name = "Subject",
                            Set = (e, v) => e.Subject = v,
                            Get = e => e.Subject,
                            Index = 2
                        },
                        new StringPropertyDescriptor<IMailMessageSummaryLight>()
                        {
                            Name = "SenderCache",
                            Set = (e, v) => e.SenderCache = v,
                            Get = e => e.SenderCache,
                            Index = 3
                        },
                        new StringPropertyDescriptor<IMailMessageSummaryLight>()
                        {
                            Name = "ToCache",
                            Set = (e, v) => e.ToCache = v,
                            Get = e => e.ToCache,
                            Index = 4
                        },
                        new IntPropertyDescriptor<IMailMessageSummaryLight>()
                        {
                            Name = "Importance",
                            Set = (e, v) => e.Importance = (MailImportance)v,
                            Get = e => e.Importance,
                            Index = 5
                        },
                        new SizeULongPropertyDescriptor<IMailMessageSummaryLight>()
                        {
                            Name = "Size",
                            Set = (e, v) => e.Size = v,
                            Get = e => e.Size,
                            Index = 6
                        },
                        new IntPropertyDescriptor<IMailMessageSummaryLight>()
                        {
                            Name = "OriginalFlags",
                            Set = (e, v) => e.OriginalFlags = (MailMessageFlags)v,
                            Get = e => e.OriginalFlags,
                            Index = 7
                        },
                        new IntPropertyDescriptor<IMailMessageSummaryLight>()
                        {
                            Name = "ModifiedFlagsBits",
                            Set = (e, v) => e.ModifiedFlagsBits = v,
                            Get = e => e.ModifiedFlagsBits,
                            Index = 8
                        },
                        new DateTimePropertyDescriptor<IMailMessageSummaryLight>()
                        {
                            Name = "UtcDeliveryDate",
                            Set = (e, v) => e.UtcDeliveryDate = v,
                            Get = e => e.UtcDeliveryDate,
                            Index = 9
                        },
                        new IntPropertyDescriptor<IMailMessageSummaryLight>()
                        {
                            Name = "AttachmentsCountCache",
                            Set = (e, v) => e.AttachmentsCountCache = v,
                            Get = e => e.AttachmentsCountCache,
                            Index = 10
                        },
                        new ULongPropertyDescriptor<IMailMessageSummaryLight>()
                        {
                            Name = "ClientFlags",
                            Set = (e, v) => e.ClientFlags = (ClientFlags)v,
                            Get = e => e.ClientFlags,
                            Index = 11
                        },
                        new StringPropertyDescriptor<IMailMessageSummaryLight>()
                        {
                            Name = "ThreadUid",
                            Set = (e, v) => e.ThreadUid = v,
                            Get = e => e.ThreadUid,
                            Index = 12
                        }
                    }
                },
                new EntityMapping<MailMessageSummaryLight>()
                {
                    EntityType = typeof(MailMessageSummaryLight),
                    Table = "MailMessageSummary",
                    PropertyMappings = new List<IPropertyDescriptor>()
                    {
                        new IdPropertyDescriptor<MailMessageSummaryLight>(),
                        new IntPropertyDescriptor<MailMessageSummaryLight>()
                        {
                            Name = "FolderId",
                            Set = (e, v) => e.FolderId = v,
                            Get = e => e.FolderId
                        },
                        new IntPropertyDescriptor<MailMessageSummaryLight>()
                        {
                            Name = "RemoteFolderId",
                            Set = (e, v) => e.RemoteFolderId = v,
                            Get = e => e.RemoteFolderId
                        },
                        new StringPropertyDescriptor<MailMessageSummaryLight>()
                        {
                            Name = "Subject",
                            Set = (e, v) => e.Subject = v,
                            Get = e => e.Subject
                        },
                        new StringPropertyDescriptor<MailMessageSummaryLight>()
                        {
                            Name = "SenderCache",
                            Set = (e, v) => e.SenderCache = v,
                            Get = e => e.SenderCache
                        },
                        new StringPropertyDescriptor<MailMessageSummaryLight>()
                        {
                            Name = "ToCache",
                            Set = (e, v) => e.ToCache = v,
                            Get = e => e.ToCache
                        },
                        new IntPropertyDescriptor<MailMessageSummaryLight>()
                        {
                            Name = "Importance",
                            Set = (e, v) => e.Importance = (MailImportance)v,
                            Get = e => e.Importance
                        },
                        new SizeULongPropertyDescriptor<MailMessageSummaryLight>()
                        {
                            Name = "Size",
                            Set = (e, v) => e.Size = v,
                            Get = e => e.Size
                        },
                        new IntPropertyDescriptor<MailMessageSummaryLight>()
                        {
                            Name = "OriginalFlags",
                            Set = (e, v) => e.OriginalFlags = (MailMessageFlags)v,
                            Get = e => e.OriginalFlags
                        },
                        new IntPropertyDescriptor<MailMessageSummaryLight>()
                        {
                            Name = "ModifiedFlagsBits",
                            Set = (e, v) => e.ModifiedFlagsBits = v,
                            Get = e => e.ModifiedFlagsBits
                        },
                        new DateTimePropertyDescriptor<MailMessageSummaryLight>()
                        {
                            Name = "UtcDeliveryDate",
                            Set = (e, v) => e.UtcDeliveryDate = v,
                            Get = e => e.UtcDeliveryDate
                        },
                        new IntPropertyDescriptor<MailMessageSummaryLight>()
                        {
                            Name = "AttachmentsCountCache",
                            Set = (e, v) => e.AttachmentsCountCache = v,
                            Get = e => e.AttachmentsCountCache
                        },
                        new ULongPropertyDescriptor<MailMessageSummaryLight>()
                        {
                            Name = "ClientFlags",
                            Set = (e, v) => e.ClientFlags = (ClientFlags)v,
                            Get = e => e.ClientFlags
                        },
                        new StringPropertyDescriptor<MailMessageSummaryLight>()
                        {
                            Name = "ThreadUid",
                            Set = (e, v) => e.ThreadUid = v,
                            Get = e => e.ThreadUid
                        },
                        new NullableULongPropertyDescriptor<MailMessageSummaryLight>()
                        {
                            Name = "GmailMessageId",
                            Set = (e, v) => e.GmailMessageId = v,
                            Get = e => e.GmailMessageId
                        }
                    }
                },
                new EntityMapping<MailMessageSummary>()
                {
                    EntityType = typeof(MailMessageSummary),
                    Table = "MailMessageSummary",
                    PropertyMappings = new List<IPropertyDescriptor>()
                    {
                        new IdPropertyDescriptor<MailMessageSummary>(),
                        new IntPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "FolderId",
                            Set = (e, v) => e.FolderId = v,
                            Get = e => e.FolderId
                        },
                        new IntPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "RemoteFolderId",
                            Set = (e, v) => e.RemoteFolderId = v,
                            Get = e => e.RemoteFolderId
                        },
                        new StringPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "Subject",
                            Set = (e, v) => e.Subject = v,
                            Get = e => e.Subject
                        },
                        new StringPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "SenderCache",
                            Set = (e, v) => e.SenderCache = v,
                            Get = e => e.SenderCache
                        },
                        new StringPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "ToCache",
                            Set = (e, v) => e.ToCache = v,
                            Get = e => e.ToCache
                        },
                        new BooleanPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "Append",
                            Set = (e, v) => e.Append = v,
                            Get = e => e.Append
                        },
                        new NullableIntPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "CopyOf",
                            Set = (e, v) => e.CopyOf = v,
                            Get = e => e.CopyOf
                        },
                        new DateTimePropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "UtcDate",
                            Set = (e, v) => e.UtcDate = v,
                            Get = e => e.UtcDate
                        },
                        new DateTimePropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "UtcDeliveryDate",
                            Set = (e, v) => e.UtcDeliveryDate = v,
                            Get = e => e.UtcDeliveryDate
                        },
                        new BooleanPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "IsReply",
                            Set = (e, v) => e.IsReply = v,
                            Get = e => e.IsReply
                        },
                        new StringPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "InReplyTo",
                            Set = (e, v) => e.InReplyTo = v,
                            Get = e => e.InReplyTo
                        },
                        new IntPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "Importance",
                            Set = (e, v) => e.Importance = (MailImportance)v,
                            Get = e => e.Importance
                        },
                        new SizeULongPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "Size",
                            Set = (e, v) => e.Size = v,
                            Get = e => e.Size
                        },
                        new LongPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "UniqueId",
                            Set = (e, v) => e.UniqueId = v,
                            Get = e => e.UniqueId
                        },
                        new StringPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "MessageId",
                            Set = (e, v) => e.MessageId = v,
                            Get = e => e.MessageId
                        },
                        new SingleColumnStringCollectionPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "References",
                            Set = (e, v) => e.References = v,
                            Get = e => e.References?.SerializedValue
                        },
                        new StringPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "Pop3Uid",
                            Set = (e, v) => e.Pop3Uid = v,
                            Get = e => e.Pop3Uid
                        },
                        new IntPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "OriginalFlags",
                            Set = (e, v) => e.OriginalFlags = (MailMessageFlags)v,
                            Get = e => e.OriginalFlags
                        },
                        new IntPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "ModifiedFlagsBits",
                            Set = (e, v) => e.ModifiedFlagsBits = v,
                            Get = e => e.ModifiedFlagsBits
                        },
                        new StringPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "ContentPreview",
                            Set = (e, v) => e.ContentPreview = v,
                            Get = e => e.ContentPreview
                        },
                        new IntPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "AttachmentsCountCache",
                            Set = (e, v) => e.AttachmentsCountCache = v,
                            Get = e => e.AttachmentsCountCache
                        },
                        new ULongPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "ClientFlags",
                            Set = (e, v) => e.ClientFlags = (ClientFlags)v,
                            Get = e => e.ClientFlags
                        },
                        new StringPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "ThreadUid",
                            Set = (e, v) => e.ThreadUid = v,
                            Get = e => e.ThreadUid
                        },
                        new NullableULongPropertyDescriptor<MailMessageSummary>()
                        {
                            Name = "GmailMessageId",
                            Set = (e, v) => e.GmailMessageId = v,
                            Get = e => e.GmailMessageId
                        }
                    }
                },
                new EntityMapping<MailOperation>()
                {
                    EntityType = typeof(MailOperation),
                    Table = "MailOperation",
                    PropertyMappings = new List<IPropertyDescriptor>()
                    {
                        new IdPropertyDescriptor<MailOperation>(),
                        new IntPropertyDescriptor<MailOperation>()
                        {
                            Name = "FolderId",
                            Set = (e, v) => e.FolderId = v,
                            Get = e => e.FolderId
                        },
                        new SingleColumnIntCollectionPropertyDescriptor<MailOperation>()
                        {
                            Name = "MessageIds",
                            Set = (e, v) => e.MessageIds = v,
                            Get = e => e.MessageIds.SerializedValue
                        },
                        new IntPropertyDescriptor<MailOperation>()
                        {
                            Name = "OperationType",
                            Set = (e, v) => e.OperationType = (OperationTypes) v,
                            Get = e => e.OperationType
                        },
                        new NullableIntPropertyDescriptor<MailOperation>()
                        {
                            Name = "SourceFolderId",
                            Set = (e, v) => e.SourceFolderId = v,
                            Get = e => e.SourceFolderId
                        },
                        new NullableIntPropertyDescriptor<MailOperation>()
                        {
                            Name = "DestinationFolderId",
                            Set = (e, v) => e.DestinationFolderId = v,
                            Get = e => e.DestinationFolderId
                        },
                        new StringPropertyDescriptor<MailOperation>()
                        {
                            Name = "Name",
                            Set = (e, v) => e.Name = v,
                            Get = (e) => e.Name,
                        },
                        new StringPropertyDescriptor<MailOperation>()
                        {
                            Name = "OldName",
                            Set = (e, v) => e.OldName = v,
                            Get = e => e.OldName
                        },
                        new NullableIntPropertyDescriptor<MailOperation>()
                        {
                            Name = "OldParentId",
                            Set = (e, v) => e.OldParentId = v,
                            Get = e => e.OldParentId
                        }
                    }
                },
                new EntityMapping<MailAddress>()
                {
                    EntityType = typeof(MailAddress),
                    Table = "MailAddress",
                    PropertyMappings = new List<IPropertyDescriptor>()
                    {
                        new IdPropertyDescriptor<MailAddress>(),
                        new StringPropertyDescriptor<MailAddress>()
                        {
                            Name = "Address",
                            Set = (e, v) => e.Address = v,
                            Get = e => e.Address
                        },
                        new StringPropertyDescriptor<MailAddress>()
                        {
                            Name = "Name",
                            Set = (e, v) => e.Name = v,
                            Get = e => e.Name
                        },
                        new BooleanPropertyDescriptor<MailAddress>()
                        {
                            Name = "IsDeleted",
                            Set = (e, v) => e.IsDeleted = v,
                            Get = e => e.IsDeleted
                        }
                    }
                },
                new EntityMapping<FailedOutboxMessage>()
                {
                    EntityType = typeof(FailedOutboxMessage),
                    Table = "FailedOutboxMessage",
                    PropertyMappings = new List<IPropertyDescriptor>()
                    {
                        new IdPropertyDescriptor<FailedOutboxMessage>(),
                        new IntPropertyDescriptor<FailedOutboxMessage>()
                        {
                            Name = "MessageId",
                            Set = (e, v) => e.MessageId = v,
                            Get = e => e.MessageId
                        },
                    }
                },
                 new EntityMapping<MailMessagePartBody>()
                {
                    EntityType = typeof(MailMessagePartBody),
                    Table = "MailMessagePartBody",
                    PropertyMappings = new List<IPropertyDescriptor>()
                    {
                        new IdPropertyDescriptor<MailMessagePartBody>(),
                        new IntPropertyDescriptor<MailMessagePartBody>()
                        {
                            Name = "PartId",
                            Set = (e, v) => e.PartId = v,
                            Get = e => e.PartId
                        },
                        new ReferenceTypePropertyDescriptor<MailMessagePartBody, byte[]>()
                        {
                            Name = "Content",
                            Set = (e, v) => e.Content = v,
                            Get = e => e.Content
                        },
                    }
                },
                  new EntityMapping<MailMessagePartHeader>()
                {
                    EntityType = typeof(MailMessagePartHeader),
                    Table = "MailMessagePartHeader",
                    PropertyMappings = new List<IPropertyDescriptor>()
                    {
                        new IdPropertyDescriptor<MailMessagePartHeader>(),
                        new IntPropertyDescriptor<MailMessagePartHeader>()
                        {
                            Name = "PartId",
                            Set = (e, v) => e.PartId = v,
                            Get = e => e.PartId
                        },
                        new ReferenceTypePropertyDescriptor<MailMessagePartHeader, byte[]>()
                        {
                            Name = "Content",
                            Set = (e, v) => e.Content = v,
                            Get = e => e.Content
                        },
                    }
                },
                new EntityMapping<Folder>()
                {
                    EntityType = typeof(Folder),
                    Table = "Folder",
                    PropertyMappings = new List<IPropertyDescriptor>()
                    {
                        new IdPropertyDescriptor<Folder>(),
                        new NullableIntPropertyDescriptor<Folder>()
                        {
                            Name = "ParentFolderId",
                            Set = (e, v) => e.ParentFolderId = v,
                            Get = e => e.ParentFolderId
                        },
                        new StringPropertyDescriptor<Folder>()
                        {
                            Name = "Name",
                            Set = (e, v) => e.Name = v,
                            Get = e => e.Name
                        },
                        new LongPropertyDescriptor<Folder>()
                        {
                            Name = "UidValidity",
                            Set = (e, v) => e.UidValidity = v,
                            Get = e => e.UidValidity
                        },
                        new BooleanPropertyDescriptor<Folder>()
                        {
                            Name = "Local",
                            Set = (e, v) => e.Local = v,
                            Get = e => e.Local
                        },
                        new IntPropertyDescriptor<Folder>()
                        {
                            Name = "FolderAttributes",
                            Set = (e, v) => e.FolderAttributes = (MailFolderAttributes)v,
                            Get = e => e.FolderAttributes
                        },
                        new IntPropertyDescriptor<Folder>()
                        {
                            Name = "FolderFlags",
                            Set = (e, v) => e.FolderFlags = (FolderFlags)v,
                            Get = e => e.FolderFlags
                        },
                        new LongPropertyDescriptor<Folder>()
                        {
                            Name = "HighestModSeq",
                            Set = (e, v) => e.HighestModSeq = v,
                            Get = e => e.HighestModSeq
                        },
                        new StringPropertyDescriptor<Folder>()
                        {
                            Name = "RemoteName",
                            Set = (e, v) => e.RemoteName = v,
                            Get = e => e.RemoteName
                        },
                        new BooleanPropertyDescriptor<Folder>()
                        {
                            Name = "IsNamespace",
                            Set = (e, v) => e.IsNamespace = v,
                            Get = e => e.IsNamespace
                        },
                        new BooleanPropertyDescriptor<Folder>()
                        {
                            Name = "IsExpanded",
                            Set = (e, v) => e.IsExpanded = v,
                            Get = e => e.IsExpanded
                        },
                        new NullablePropertyDescriptor<Folder, DateTime>()
                        {
                            Name = "LastSyncDateUtc",
                            Set = (e,v) => e.LastSyncDateUtc = v,
                            Get = e => e.LastSyncDateUtc
                        },
                        new OptionalIntPropertyDescriptor<Folder>()
                        {
                            Name = "UnreadCount",
                            Set = (e,v) => e.UnreadCount = v,
                            Get = e => e.UnreadCount
                        },
                        new OptionalBooleanPropertyDescriptor<Folder>()
                        {
                            Name = "HasSubfolders",
                            Set = (e, v) => e.HasSubfolders = v,
                            Get = e => e.HasSubfolders
                        }
                    }
                },
                new EntityMapping<MailMessagePart>()
                {
                    EntityType = typeof(MailMessagePart),
                    Table = "MailMessagePart",
                    PropertyMappings = new List<IPropertyDescriptor>()
                    {
                        new IdPropertyDescriptor<MailMessagePart>(),
                        new StringPropertyDescriptor<MailMessagePart>()
                        {
                            Name = "PartName",
                            Set = (e, v) => e.PartName = v,
                            Get = e => e.PartName
                        },
                        new IntPropertyDescriptor<MailMessagePart>()
                        {
                            Name = "Types",
                            Get = e => e.Types
                        },
                        new StringPropertyDescriptor<MailMessagePart>()
                        {
                            Name = "ContentDisposition",
                            Set = (e, v) => e.ContentDisposition = v,
                            Get = e => e.ContentDisposition
                        },
                        new StringPropertyDescriptor<MailMessagePart>()
                        {
                            Name = "FileName",
                            Set = (e, v) => e.FileName = v,
                            Get = e => e.FileName
                        },
                        new StringPropertyDescriptor<MailMessagePart>()
                        {
                            Name = "ContentMd5",
                            Set = (e, v) => e.ContentMd5 = v,
                            Get = e => e.ContentMd5
                        },
                        new StringPropertyDescriptor<MailMessagePart>()
                        {
                            Name = "ContentTransferEncoding",
                            Set = (e, v) => e.ContentTransferEncoding = v,
                            Get = e => e.ContentTransferEncoding
                        },
                        new StringPropertyDescriptor<MailMessagePart>()
                        {
                            Name = "ContentCharset",
                            Set = (e, v) => e.ContentCharset = v,
                            Get = e => e.ContentCharset
                        },
                        new StringPropertyDescriptor<MailMessagePart>()
                        {
                            Name = "ContentMediaType",
                            Set = (e, v) => e.ContentMediaType = v,
                            Get = e => e.ContentMediaType
                        },
                        new StringPropertyDescriptor<MailMessagePart>()
                        {
                            Name = "ContentMediaSubType",
                            Set = (e, v) => e.ContentMediaSubType = v,
                            Get = e => e.ContentMediaSubType
                        },
                        new NullableIntPropertyDescriptor<MailMessagePart>()
                        {
                            Name = "ContentLength",
                            Set = (e, v) => e.ContentLength = v,
                            Get = e => e.ContentLength
                        },
                        new StringPropertyDescriptor<MailMessagePart>()
                        {
                            Name = "ContentLocation",
                            Set = (e, v) => e.ContentLocation = v,
                            Get = e => e.ContentLocation
                        },
                        new StringPropertyDescriptor<MailMessagePart>()
                        {
                            Name = "ContentId",
                            Set = (e, v) => e.ContentId = v,
                            Get = e => e.ContentId
                        },
                        new NullableIntPropertyDescriptor<MailMessagePart>()
                        {
                            Name = "SummaryId",
                            Set = (e, v) => e.SummaryId = v,
                            Get = e => e.SummaryId
                        }
                    }
                },
                new EntityMapping<UnreadCountCache>()
                {
                    EntityType = typeof(UnreadCountCache),
                    Table = "UnreadCountCache",
                    PropertyMappings = new List<IPropertyDescriptor>()
                    {
                        new LongPropertyDescriptor<UnreadCountCache>()
                        {
                            // The key here is a long declared through LongPropertyDescriptor, not
                            // IdPropertyDescriptor as in most mappings. Its column name comes from
                            // nameof, which yields "Id". Renaming the UnreadCountCache property
                            // would change the column name string along with it, so the stored
                            // column would have to be renamed too.
                            Name = nameof(UnreadCountCache.Id),
                            Set = (e, v) => e.Id = v,
                            Get = e => e.Id
                        },
                        new LongPropertyDescriptor<UnreadCountCache>()
                        {
                            Name = nameof(UnreadCountCache.UnreadCount),
                            Set = (e, v) => e.UnreadCount = v,
                            Get = e => e.UnreadCount
                        },
                    }
                },
                new EntityMapping<SubfoldersCache>()
                {
                    EntityType = typeof(SubfoldersCache),
                    Table = "SubfoldersCache",
                    PropertyMappings = new List<IPropertyDescriptor>()
                    {
                        new LongPropertyDescriptor<SubfoldersCache>()
                        {
                            // As in UnreadCountCache, the key is a long read through
                            // LongPropertyDescriptor, with its name taken by nameof rather than by
                            // IdPropertyDescriptor. The name evaluates to "Id", and the
                            // HasSubfolders column below follows the same nameof pattern, so
                            // property renames carry straight through to the column names.
                            Name = nameof(SubfoldersCache.Id),
                            Set = (e, v) => e.Id = v,
                            Get = e => e.Id
                        },
                        new BooleanPropertyDescriptor<SubfoldersCache>()
                        {
                            Name = nameof(SubfoldersCache.HasSubfolders),
                            Set = (e, v) => e.HasSubfolders = v,
                            Get = e => e.HasSubfolders
                        },
                    }
                },
                new EntityMapping<MailMessageSummaryAddress>()
                {
                    EntityType = typeof(MailMessageSummaryAddress),
                    Table = "MailMessageSummaryAddress",
                    PropertyMappings = new List<IPropertyDescriptor>()
                    {
                        new IdPropertyDescriptor<MailMessageSummaryAddress>(),
                        new IntPropertyDescriptor<MailMessageSummaryAddress>()
                        {
                            Name = "Type",
                            Set = (e,v) => e.Type = (MailMessageSummaryAddressTypes)v,
                            Get = e => e.Type
                        },
                        new StringPropertyDescriptor<MailMessageSummaryAddress>()
                        {
                            Name = "Address",
                            Set = (e, v) => e.Address = v,
                            Get = e => e.Address
                        },
                        new StringPropertyDescriptor<MailMessageSummaryAddress>()
                        {
                            Name = "Name",
                            Set = (e, v) => e.Name = v,
                            Get = e => e.Name
                        },
                        new IntPropertyDescriptor<MailMessageSummaryAddress>()
                        {
                            Name = "SummaryId",
                            Set = (e, v) => e.SummaryId = v,
                            Get = e => e.SummaryId
                        }
                    }
                },
                new EntityMapping<MailMessageSummaryMetadata>()
                {
                    EntityType = typeof(MailMessageSummaryMetadata),
                    Table = "MailMessageSummaryMetadata",
                    PropertyMappings = new List<IPropertyDescriptor>()
                    {
                        new IdPropertyDescriptor<MailMessageSummaryMetadata>(),
                        new IntPropertyDescriptor<MailMessageSummaryMetadata>()
                        {
                            Name = nameof(MailMessageSummaryMetadata.EntityId),
                            Set = (e, v) => e.EntityId = v,
                            Get = e => e.EntityId
                        },
                        new StringPropertyDescriptor<MailMessageSummaryMetadata>()
                        {
                            Name = nameof(MailMessageSummaryMetadata.Key),
                            Set = (e, v) => e.Key = v,
                            Get = e => e.Key
                        },
                        new StringPropertyDescriptor<MailMessageSummaryMetadata>()
                        {
                            Name = nameof(MailMessageSummaryMetadata.Value),
                            Set = (e, v) => e.Value = v,
                            Get = e => e.Value
                        }
                    }
                }
            };
        }
    }
}

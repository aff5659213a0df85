/*
 * Maps rows of the MailMessagePartBody table, each holding an Id, a PartId and a Content byte
 * column, to MailMessagePartBody entities on top of StreamingDataRepository. Every public method
 * finds rows by PartId rather than by row Id: it creates or resizes content through the base
 * zero-blob calls, deletes rows, opens content as a stream, or copies rows under new part ids. The
 * protected overrides give the base class what it needs for these operations: the table and column
 * names, column ordinals, enum-to-number conversions, how to build an entity from a reader row,
 * and how to read or record changed values.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Data;
using OfficeSuite.Mail.Storage.Entities;
namespace OfficeSuite.Mail.Storage.Repositories
{
    using OfficeSuite.Mail.Common;
    using OfficeSuite.Mail.Storage.RepositoryInterfaces;
    using OfficeSuite.Organizer.Data;
    /// <summary>
    /// Auto generated repo client for <see cref="MailMessagePartBody"/>
    /// </summary>
    [global::OfficeSuite.Organizer.Data.AutoGenerateRepository("MailMessagePartBody")]
    internal class MailMessagePartBodyRepository :
        global::OfficeSuite.Organizer.Data.StreamingDataRepository<global::OfficeSuite.Mail.Storage.Entities.MailMessagePartBody, global::OfficeSuite.Mail.Storage.Entities.MailMessagePartBodyColumn>, global::OfficeSuite.Mail.Storage.RepositoryInterfaces.IMailMessagePartBodyRepository
    {
        /// <summary>
        /// Cache for ColumnToIndexMap; it stays null until the getter first runs, and the same
        /// dictionary is returned from then on.
        /// </summary>
        private Dictionary<global::OfficeSuite.Mail.Storage.Entities.MailMessagePartBodyColumn, int>? columnToIndexMap;
        /// <summary>
        /// The base receives DataRepositoryOptions.ForceInteger, whereas the header repository
        /// below passes ForceNText.
        /// </summary>
        public MailMessagePartBodyRepository(global::OfficeSuite.Organizer.Data.DataContext dataContext) : base(dataContext, DataRepositoryOptions.ForceInteger)
        {
        }
        /// <summary>
        /// Names the column that the inherited blob and stream helpers act on.
        /// </summary>
        protected override global::OfficeSuite.Mail.Storage.Entities.MailMessagePartBodyColumn ContentColumn => MailMessagePartBodyColumn.Content;
        public void InsertZeroBlob(ulong messagePartId, long? length)
        {
            // Only PartId is set here; Content keeps the entity default, and the length goes to
            // the base overload as a separate argument.
            MailMessagePartBody item = new MailMessagePartBody()
            {
                PartId = messagePartId,
            };
            InsertZeroBlob(item, length);
        }
        public void UpdateZeroBlob(ulong messagePartId, long? length)
        {
            // Targets rows by their PartId value, not by the row Id.
            UpdateZeroBlob(MailMessagePartBodyColumn.PartId, messagePartId, length);
        }
        public void DeleteByPartId(ulong messagePartId)
        {
            // The row Id is not needed; matching is done on PartId alone.
            DeleteWhere(MailMessagePartBodyColumn.PartId, messagePartId);
        }
        public void OpenReadOnlyStream(object value, Action<global::OfficeSuite.Organizer.Data.BlobStream> streamAction)
        {
            // The key is typed object and is matched against PartId; the callback is handed the
            // BlobStream.
            OpenReadOnlyStream(MailMessagePartBodyColumn.PartId, value, streamAction);
        }
        public void OpenWriteableStream(object value, Action<global::OfficeSuite.Organizer.Data.BlobStream> streamAction)
        {
            OpenWriteableStream(MailMessagePartBodyColumn.PartId, value, streamAction);
        }
        /// <summary>
        /// Re-inserts each row whose PartId is in partIds with PartId swapped through
        /// newPartIdsMap, so old part 7 mapped to 12 gives a copy with PartId 12 and the same
        /// Content. The lambda unboxes with (ulong), so it must receive a boxed ulong, and a part
        /// id absent from the map makes the lookup throw.
        /// </summary>
        public IReadOnlyList<ulong> Copy(IReadOnlyList<ulong> partIds, IReadOnlyDictionary<ulong, ulong> newPartIdsMap)
        {
            var columnValueOverrides = new Dictionary<MailMessagePartBodyColumn, object>()
            {
                [MailMessagePartBodyColumn.PartId] = new Func<object, object>((oldPartId) => newPartIdsMap[(ulong)oldPartId]),
            }
            ;
            // Wrapped in this.Write, unlike the attached-database overload, which calls
            // InsertSelect on the target directly.
            return this.Write(executionContext => InsertSelect(executionContext, MailMessagePartBodyColumn.PartId, partIds, columnValueOverrides));
        }
        public IReadOnlyList<ulong> Copy<TTarget>(TTarget attachedDatabase, IReadOnlyList<ulong> partIds, IReadOnlyDictionary<ulong, ulong> newPartIdsMap) where TTarget : IAttachTarget
        {
            var columnValueOverrides = new Dictionary<MailMessagePartBodyColumn, object>()
            {
                [MailMessagePartBodyColumn.PartId] = new Func<object, object>((oldPartId) => newPartIdsMap[(ulong)oldPartId]),
            }
            ;
            return InsertSelect(attachedDatabase, MailMessagePartBodyColumn.PartId, partIds, columnValueOverrides);
        }
        protected override Dictionary<MailMessagePartBodyColumn, int> ColumnToIndexMap 
        { 
            get 
            { 
                if (this.columnToIndexMap is null)
                {
                    // Ordinals follow the order Id, PartId, Content, which CreateItem relies on
                    // when it reads positions 1 and 2.
                    this.columnToIndexMap = new Dictionary<MailMessagePartBodyColumn, int>()
                    {
                        [MailMessagePartBodyColumn.Id] = 0,
                        [MailMessagePartBodyColumn.PartId] = 1,
                        [MailMessagePartBodyColumn.Content] = 2,
                    };
                }
                return this.columnToIndexMap;
            } 
        }
        /// <summary>
        /// A column's number is its enum value; GetColumnByValue casts back the other way.
        /// </summary>
        protected override UInt64 GetColumnValue(global::OfficeSuite.Mail.Storage.Entities.MailMessagePartBodyColumn column) => (UInt64)column;
        protected override global::OfficeSuite.Mail.Storage.Entities.MailMessagePartBodyColumn GetColumnByValue(UInt64 column) => (MailMessagePartBodyColumn)column;
        protected override string TableName => "MailMessagePartBody";
        protected override global::OfficeSuite.Mail.Storage.Entities.MailMessagePartBody CreateItem<TDataReader>(UInt64 id, TDataReader dataReader)
        {
            // PartId is read as Int64 at ordinal 1 and converted to UInt64; a NULL Content gives a
            // null entity Content, not an empty array.
            var dataItem = new MailMessagePartBody((UInt64)dataReader.GetInt64(1)/* PartId */, dataReader.IsDBNull(2) ? null : (byte[])dataReader.GetValue(2)/* Content */);
            // The constructor takes no id, so the row id is applied afterwards.
            SetId(dataItem, id);
            return dataItem;
        }
        protected override Dictionary<MailMessagePartBodyColumn, string> CreateMap()
        {
            return new Dictionary<MailMessagePartBodyColumn, string>()
            {
                [MailMessagePartBodyColumn.Id] = "Id",
                [MailMessagePartBodyColumn.PartId] = "PartId",
                [MailMessagePartBodyColumn.Content] = "Content",
            }
            ;
        }
        protected override Object GetValue(global::OfficeSuite.Mail.Storage.Entities.MailMessagePartBody item, global::OfficeSuite.Mail.Storage.Entities.MailMessagePartBodyColumn field)
        {
            // Id has no arm, so asking for it throws NotImplementedException; a null Content
            // becomes DBNull.Value so the database stores NULL.
            return field switch
            {
                // PartId
                MailMessagePartBodyColumn.PartId => item.PartId,
                // Content
                MailMessagePartBodyColumn.Content => (object?)item.Content ?? DBNull.Value,
                _ => throw new NotImplementedException($"Unsupported type MailMessagePartBodyColumn.{field}"),
            }
            ;
        }
        protected override void Set(global::OfficeSuite.Mail.Storage.Entities.MailMessagePartBody item, in global::OfficeSuite.Organizer.Data.ColumnValue<MailMessagePartBodyColumn> value)
        {
            MailMessagePartBodyEntityDataExtensions.Set(item, value);
        }
        protected override void AddToModificationGroups(global::OfficeSuite.Mail.Storage.Entities.MailMessagePartBody item, ModificationGrouping<MailMessagePartBodyColumn> modificationGrouping)
        {
            // Each column is checked on its own, so an item with both changed adds two entries
            // keyed by its Id; Content is passed as it is, even when null, unlike in GetValue.
            if (IsModified(item, 2UL/* PartId */))
            {
                modificationGrouping.Add(item.Id, MailMessagePartBodyColumn.PartId, item.PartId);
            }
            if (IsModified(item, 4UL/* Content */))
            {
                modificationGrouping.Add(item.Id, MailMessagePartBodyColumn.Content, item.Content);
            }
        }
        protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params MailMessagePartBodyColumn[] columnsToRead)
        {
            // The reader is returned unchanged; the cast throws InvalidCastException if
            // TDataReader does not implement IDataReader.
            return (IDataReader)dbDataReader;
        }
    }
}

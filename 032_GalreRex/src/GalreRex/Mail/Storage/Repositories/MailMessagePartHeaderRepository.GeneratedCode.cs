/*
 * Gives the MailMessagePartHeader table, whose rows carry an Id, a PartId and a Content byte
 * column, a repository built on StreamingDataRepository that turns those rows into
 * MailMessagePartHeader entities. Callers reach rows only through their PartId: zero-blob inserts
 * and updates size the content, deletes clear rows, read-only or writeable streams expose the
 * content, and the two Copy overloads duplicate rows under new part ids. The overrides below
 * describe the table to the base class: column names and ordinals, how columns convert to and from
 * numbers, how a reader row becomes an entity, and which changed values get written back.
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
    /// Auto generated repo client for <see cref="MailMessagePartHeader"/>
    /// </summary>
    [global::OfficeSuite.Organizer.Data.AutoGenerateRepository("MailMessagePartHeader")]
    internal class MailMessagePartHeaderRepository :
        global::OfficeSuite.Organizer.Data.StreamingDataRepository<global::OfficeSuite.Mail.Storage.Entities.MailMessagePartHeader, global::OfficeSuite.Mail.Storage.Entities.MailMessagePartHeaderColumn>, global::OfficeSuite.Mail.Storage.RepositoryInterfaces.IMailMessagePartHeaderRepository
    {
        /// <summary>
        /// Filled lazily by the ColumnToIndexMap getter and reused afterwards.
        /// </summary>
        private Dictionary<global::OfficeSuite.Mail.Storage.Entities.MailMessagePartHeaderColumn, int>? columnToIndexMap;
        /// <summary>
        /// Passes DataRepositoryOptions.ForceNText to the base, where the body repository above
        /// passes ForceInteger.
        /// </summary>
        public MailMessagePartHeaderRepository(global::OfficeSuite.Organizer.Data.DataContext dataContext) : base(dataContext, DataRepositoryOptions.ForceNText)
        {
        }
        /// <summary>
        /// The column that the inherited zero-blob and stream operations work on.
        /// </summary>
        protected override global::OfficeSuite.Mail.Storage.Entities.MailMessagePartHeaderColumn ContentColumn => MailMessagePartHeaderColumn.Content;
        public void InsertZeroBlob(ulong messagePartId, long? length)
        {
            // The new entity carries only PartId; the requested length travels separately to the
            // base InsertZeroBlob.
            MailMessagePartHeader item = new MailMessagePartHeader()
            {
                PartId = messagePartId,
            };
            InsertZeroBlob(item, length);
        }
        public void UpdateZeroBlob(ulong messagePartId, long? length)
        {
            // Rows are chosen by PartId, not by their own Id.
            UpdateZeroBlob(MailMessagePartHeaderColumn.PartId, messagePartId, length);
        }
        public void DeleteByPartId(ulong messagePartId)
        {
            // Deletion is keyed on PartId, so the caller never needs the row Id.
            DeleteWhere(MailMessagePartHeaderColumn.PartId, messagePartId);
        }
        public void OpenReadOnlyStream(object value, Action<global::OfficeSuite.Organizer.Data.BlobStream> streamAction)
        {
            OpenReadOnlyStream(MailMessagePartHeaderColumn.PartId, value, streamAction);
        }
        public void OpenWriteableStream(object value, Action<global::OfficeSuite.Organizer.Data.BlobStream> streamAction)
        {
            // Same lookup by PartId as the read-only overload, but through the base
            // writeable-stream call.
            OpenWriteableStream(MailMessagePartHeaderColumn.PartId, value, streamAction);
        }
        /// <summary>
        /// For each row whose PartId is listed in partIds, inserts a copy whose PartId is looked up
        /// in newPartIdsMap; with the map {3 → 9}, a header row for part 3 is copied as a row for
        /// part 9 with identical Content. The lambda unboxes its argument as ulong, and any listed
        /// id missing from the map makes the lookup throw.
        /// </summary>
        public IReadOnlyList<ulong> Copy(IReadOnlyList<ulong> partIds, IReadOnlyDictionary<ulong, ulong> newPartIdsMap)
        {
            var columnValueOverrides = new Dictionary<MailMessagePartHeaderColumn, object>()
            {
                [MailMessagePartHeaderColumn.PartId] = new Func<object, object>((oldPartId) => newPartIdsMap[(ulong)oldPartId]),
            }
            ;
            // Runs through this.Write; the overload taking an attach target skips that wrapper.
            return this.Write(executionContext => InsertSelect(executionContext, MailMessagePartHeaderColumn.PartId, partIds, columnValueOverrides));
        }
        public IReadOnlyList<ulong> Copy<TTarget>(TTarget attachedDatabase, IReadOnlyList<ulong> partIds, IReadOnlyDictionary<ulong, ulong> newPartIdsMap) where TTarget : IAttachTarget
        {
            var columnValueOverrides = new Dictionary<MailMessagePartHeaderColumn, object>()
            {
                [MailMessagePartHeaderColumn.PartId] = new Func<object, object>((oldPartId) => newPartIdsMap[(ulong)oldPartId]),
            }
            ;
            return InsertSelect(attachedDatabase, MailMessagePartHeaderColumn.PartId, partIds, columnValueOverrides);
        }
        protected override Dictionary<MailMessagePartHeaderColumn, int> ColumnToIndexMap 
        { 
            get 
            { 
                if (this.columnToIndexMap is null)
                {
                    // Positions 0, 1 and 2 for Id, PartId and Content must match the ordinals
                    // CreateItem reads.
                    this.columnToIndexMap = new Dictionary<MailMessagePartHeaderColumn, int>()
                    {
                        [MailMessagePartHeaderColumn.Id] = 0,
                        [MailMessagePartHeaderColumn.PartId] = 1,
                        [MailMessagePartHeaderColumn.Content] = 2,
                    };
                }
                return this.columnToIndexMap;
            } 
        }
        /// <summary>
        /// Conversion uses the enum's numeric value in both directions.
        /// </summary>
        protected override UInt64 GetColumnValue(global::OfficeSuite.Mail.Storage.Entities.MailMessagePartHeaderColumn column) => (UInt64)column;
        protected override global::OfficeSuite.Mail.Storage.Entities.MailMessagePartHeaderColumn GetColumnByValue(UInt64 column) => (MailMessagePartHeaderColumn)column;
        protected override string TableName => "MailMessagePartHeader";
        protected override global::OfficeSuite.Mail.Storage.Entities.MailMessagePartHeader CreateItem<TDataReader>(UInt64 id, TDataReader dataReader)
        {
            // Ordinal 1 is read as a signed Int64 and converted to UInt64; DBNull at ordinal 2
            // becomes a null Content.
            var dataItem = new MailMessagePartHeader((UInt64)dataReader.GetInt64(1)/* PartId */, dataReader.IsDBNull(2) ? null : (byte[])dataReader.GetValue(2)/* Content */);
            // The id is applied after construction because the constructor does not take it.
            SetId(dataItem, id);
            return dataItem;
        }
        protected override Dictionary<MailMessagePartHeaderColumn, string> CreateMap()
        {
            return new Dictionary<MailMessagePartHeaderColumn, string>()
            {
                [MailMessagePartHeaderColumn.Id] = "Id",
                [MailMessagePartHeaderColumn.PartId] = "PartId",
                [MailMessagePartHeaderColumn.Content] = "Content",
            }
            ;
        }
        protected override Object GetValue(global::OfficeSuite.Mail.Storage.Entities.MailMessagePartHeader item, global::OfficeSuite.Mail.Storage.Entities.MailMessagePartHeaderColumn field)
        {
            // For example, an item with a null Content yields DBNull.Value here; requesting Id
            // hits the default arm and throws NotImplementedException.
            return field switch
            {
                // PartId
                MailMessagePartHeaderColumn.PartId => item.PartId,
                // Content
                MailMessagePartHeaderColumn.Content => (object?)item.Content ?? DBNull.Value,
                _ => throw new NotImplementedException($"Unsupported type MailMessagePartHeaderColumn.{field}"),
            }
            ;
        }
        protected override void Set(global::OfficeSuite.Mail.Storage.Entities.MailMessagePartHeader item, in global::OfficeSuite.Organizer.Data.ColumnValue<MailMessagePartHeaderColumn> value)
        {
            MailMessagePartHeaderEntityDataExtensions.Set(item, value);
        }
        protected override void AddToModificationGroups(global::OfficeSuite.Mail.Storage.Entities.MailMessagePartHeader item, ModificationGrouping<MailMessagePartHeaderColumn> modificationGrouping)
        {
            // PartId and Content are tested independently, each adding its own entry under the
            // item's Id; Content is added without the DBNull conversion GetValue applies.
            if (IsModified(item, 2UL/* PartId */))
            {
                modificationGrouping.Add(item.Id, MailMessagePartHeaderColumn.PartId, item.PartId);
            }
            if (IsModified(item, 4UL/* Content */))
            {
                modificationGrouping.Add(item.Id, MailMessagePartHeaderColumn.Content, item.Content);
            }
        }
        protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params MailMessagePartHeaderColumn[] columnsToRead)
        {
            // Hands back the same reader; if TDataReader does not implement IDataReader, the cast
            // throws InvalidCastException.
            return (IDataReader)dbDataReader;
        }
    }
}

using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;
using System;
using System.Collections.Generic;
using System.Data;

namespace OfficeSuite.Mail.Storage.Repositories
{
    [AutoGenerateRepository("MailMessageSummaryMetadata")]
    internal partial class MailMessageSummaryMetadataRepository : DataRepository<MailMessageSummaryMetadata, MailMessageSummaryMetadataColumn>
    {
        // This is the constructor to construct MailMessageSummaryMetadataRepository
        public MailMessageSummaryMetadataRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.ReturnGeneratedIds) : base(dataContext, options)
        {
        }
        // Do not remove/change this region, it will be regenerated, modify files starting with "MailMessageSummaryMetadataRepository"
        #region BEGIN AUTO-GENERATED CODE. DO NOT EDIT NEXT LINES
        // This is the dictionary that maps column to index on dataReader
        private Dictionary<MailMessageSummaryMetadataColumn, int> columnToIndexMap;

        // Maps columns to indexes in IDataReader
        protected override Dictionary<MailMessageSummaryMetadataColumn, int> ColumnToIndexMap
        {
            get
            {
                if (columnToIndexMap == null)
                {
                    columnToIndexMap = new Dictionary<MailMessageSummaryMetadataColumn, int>
                    {
                        [MailMessageSummaryMetadataColumn.Id] = 0,
                        [MailMessageSummaryMetadataColumn.Key] = 1,
                        [MailMessageSummaryMetadataColumn.Value] = 2,
                        [MailMessageSummaryMetadataColumn.EntityId] = 3,
                    };
                }

                return columnToIndexMap;
            }
        }

        // Converts column to ulong (used to set ids)
        protected override ulong GetColumnValue(MailMessageSummaryMetadataColumn column)
        {
            return (ulong)column;
        }

        // Converts ulong to column
        protected override MailMessageSummaryMetadataColumn GetColumnByValue(ulong column)
        {
            return (MailMessageSummaryMetadataColumn)column;
        }

        protected override string TableName => "MailMessageSummaryMetadata";

        // Maps columns to database fields
        protected override Dictionary<MailMessageSummaryMetadataColumn, string> CreateMap()
        {
            return new Dictionary<MailMessageSummaryMetadataColumn, string>
            {
                [MailMessageSummaryMetadataColumn.Id] = "Id",
                [MailMessageSummaryMetadataColumn.Key] = "Key",
                [MailMessageSummaryMetadataColumn.Value] = "Value",
                [MailMessageSummaryMetadataColumn.EntityId] = "EntityId",
            };
        }

        // Creates item
        protected override MailMessageSummaryMetadata CreateItem<TDataReader>(ulong id, TDataReader dataReader)
        {
            var item = new MailMessageSummaryMetadata(!dataReader.IsDBNull(1) ? dataReader.GetString(1) : null, !dataReader.IsDBNull(2) ? dataReader.GetString(2) : null, (ulong)dataReader.GetInt64(3));

            SetId(item, id);

            return item;
        }

        // Gets the field value for a given column
        protected override object GetValue(MailMessageSummaryMetadata item, MailMessageSummaryMetadataColumn field)
        {
            switch (field)
            {
                case MailMessageSummaryMetadataColumn.Key:
                    return (object)item.Key ?? DBNull.Value;
                case MailMessageSummaryMetadataColumn.Value:
                    return (object)item.Value ?? DBNull.Value;
                case MailMessageSummaryMetadataColumn.EntityId:
                    return item.EntityId;
                default:
                    throw new NotImplementedException($"Unsupported type MailMessageSummaryMetadataColumn.{field}");
            }
        }

        // Sets value to entity property from value
        protected override void Set(MailMessageSummaryMetadata item, in ColumnValue<MailMessageSummaryMetadataColumn> value)
        {
            item.Set(value);
        }

        // Adds values to modification groups
        protected override void AddToModificationGroups(MailMessageSummaryMetadata item, ModificationGrouping<MailMessageSummaryMetadataColumn> modificationGrouping)
        {
            if (IsModified(item, (ulong)MailMessageSummaryMetadataColumn.Key))
            {
                modificationGrouping.Add(item.Id, MailMessageSummaryMetadataColumn.Key, item.Key);
            }
            if (IsModified(item, (ulong)MailMessageSummaryMetadataColumn.Value))
            {
                modificationGrouping.Add(item.Id, MailMessageSummaryMetadataColumn.Value, item.Value);
            }
            if (IsModified(item, (ulong)MailMessageSummaryMetadataColumn.EntityId))
            {
                modificationGrouping.Add(item.Id, MailMessageSummaryMetadataColumn.EntityId, item.EntityId);
            }
        }

        // Glues data columns to MailMessageSummaryMetadata columns "Id,Key,Value,EntityId" and returns the data reader
        protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, MailMessageSummaryMetadataColumn[] columnsToRead)
        {
            return dbDataReader;
        }

        #endregion // END AUTO-GENERATED CODE. DO NOT EDIT PREVIOUS LINES
    }
}

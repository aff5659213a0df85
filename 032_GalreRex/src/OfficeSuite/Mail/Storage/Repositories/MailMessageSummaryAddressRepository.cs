using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace OfficeSuite.Mail.Storage.Repositories
{
    [AutoGenerateRepository("MailMessageSummaryAddress")]
    internal class MailMessageSummaryAddressRepository : DataRepository<MailMessageSummaryAddress, MailMessageSummaryAddressColumn>, IMailMessageSummaryAddressRepository
    {
        // This is the constructor to construct MailMessageSummaryAddressRepository
        public MailMessageSummaryAddressRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.ReturnGeneratedIds) : base(dataContext, options | DataRepositoryOptions.NoChangeTracking)
        {
        }
        // Do not remove/change this region, it will be regenerated, modify files starting with "MailMessageSummaryAddressRepository"
        #region BEGIN AUTO-GENERATED CODE. DO NOT EDIT NEXT LINES
        // This is the dictionary that maps column to index on dataReader
        private Dictionary<MailMessageSummaryAddressColumn, int> columnToIndexMap;

        public IReadOnlyList<ulong> Copy(IReadOnlyList<ulong> addressIds, ulong newSummaryId)
        {
            var columnValueOverrides = new Dictionary<MailMessageSummaryAddressColumn, object>
            {
                { MailMessageSummaryAddressColumn.SummaryId, newSummaryId }
            };

            return Write(executionContext =>
            {
                return InsertSelect(executionContext, MailMessageSummaryAddressColumn.Id, addressIds, columnValueOverrides);
            });
        }

        public IReadOnlyList<ulong> Copy<TTarget>(TTarget attachedDatabase, IReadOnlyList<ulong> addressIds, ulong newSummaryId)
            where TTarget : IAttachTarget
        {
            var columnValueOverrides = new Dictionary<MailMessageSummaryAddressColumn, object>
            {
                { MailMessageSummaryAddressColumn.SummaryId, newSummaryId }
            };

            return InsertSelect(attachedDatabase, MailMessageSummaryAddressColumn.Id, addressIds, columnValueOverrides);
        }


        // Maps columns to indexes in IDataReader
        protected override Dictionary<MailMessageSummaryAddressColumn, int> ColumnToIndexMap
        {
            get
            {
                if (columnToIndexMap == null)
                {
                    columnToIndexMap = new Dictionary<MailMessageSummaryAddressColumn, int>
                    {
                        [MailMessageSummaryAddressColumn.Id] = 0,
                        [MailMessageSummaryAddressColumn.Type] = 1,
                        [MailMessageSummaryAddressColumn.Address] = 2,
                        [MailMessageSummaryAddressColumn.Name] = 3,
                        [MailMessageSummaryAddressColumn.SummaryId] = 4,
                    };
                }

                return columnToIndexMap;
            }
        }

        // Converts column to ulong (used to set ids)
        protected override ulong GetColumnValue(MailMessageSummaryAddressColumn column)
        {
            return (ulong)column;
        }

        // Converts ulong to column
        protected override MailMessageSummaryAddressColumn GetColumnByValue(ulong column)
        {
            return (MailMessageSummaryAddressColumn)column;
        }

        protected override string TableName => "MailMessageSummaryAddress";

        // Maps columns to database fields
        protected override Dictionary<MailMessageSummaryAddressColumn, string> CreateMap()
        {
            return new Dictionary<MailMessageSummaryAddressColumn, string>
            {
                [MailMessageSummaryAddressColumn.Id] = "Id",
                [MailMessageSummaryAddressColumn.Type] = "Type",
                [MailMessageSummaryAddressColumn.Address] = "Address",
                [MailMessageSummaryAddressColumn.Name] = "Name",
                [MailMessageSummaryAddressColumn.SummaryId] = "SummaryId",
            };
        }

        // Creates item
        protected override MailMessageSummaryAddress CreateItem<TDataReader>(ulong id, TDataReader dataReader)
        {
            var item = new MailMessageSummaryAddress((MailMessageSummaryAddressTypes)dataReader.GetInt32(1), !dataReader.IsDBNull(2) ? dataReader.GetString(2) : null, !dataReader.IsDBNull(3) ? dataReader.GetString(3) : null, (ulong)dataReader.GetInt64(4));

            SetId(item, id);

            return item;
        }

        // Gets the field value for a given column
        protected override object GetValue(MailMessageSummaryAddress item, MailMessageSummaryAddressColumn field)
        {
            switch (field)
            {
                case MailMessageSummaryAddressColumn.Type:
                    return item.Type;
                case MailMessageSummaryAddressColumn.Address:
                    return (object)item.Address ?? DBNull.Value;
                case MailMessageSummaryAddressColumn.Name:
                    return (object)item.Name ?? DBNull.Value;
                case MailMessageSummaryAddressColumn.SummaryId:
                    return item.SummaryId;
                default:
                    throw new NotImplementedException($"Unsupported type MailMessageSummaryAddressColumn.{field}");
            }
        }

        // Sets value to entity property from value
        protected override void Set(MailMessageSummaryAddress item, in ColumnValue<MailMessageSummaryAddressColumn> value)
        {
            item.Set(value);
        }

        // Adds values to modification groups
        protected override void AddToModificationGroups(MailMessageSummaryAddress item, ModificationGrouping<MailMessageSummaryAddressColumn> modificationGrouping)
        {
            if (IsModified(item, (ulong)MailMessageSummaryAddressColumn.Type))
            {
                modificationGrouping.Add(item.Id, MailMessageSummaryAddressColumn.Type, item.Type);
            }
            if (IsModified(item, (ulong)MailMessageSummaryAddressColumn.Address))
            {
                modificationGrouping.Add(item.Id, MailMessageSummaryAddressColumn.Address, item.Address);
            }
            if (IsModified(item, (ulong)MailMessageSummaryAddressColumn.Name))
            {
                modificationGrouping.Add(item.Id, MailMessageSummaryAddressColumn.Name, item.Name);
            }
            if (IsModified(item, (ulong)MailMessageSummaryAddressColumn.SummaryId))
            {
                modificationGrouping.Add(item.Id, MailMessageSummaryAddressColumn.SummaryId, item.SummaryId);
            }
        }

        // Glues data columns to MailMessageSummaryAddress columns "Id,Type,Address,Name,SummaryId" and returns the data reader
        protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, MailMessageSummaryAddressColumn[] columnsToRead)
        {
            return dbDataReader;
        }

        #endregion // END AUTO-GENERATED CODE. DO NOT EDIT PREVIOUS LINES
    }
}

/*
 * Maps ApplicationSetting entities to and from rows of the ApplicationSetting table for a
 * key-value repository base class. Reading builds each item from reader ordinals 1 and 2 as key
 * and value, then assigns the id separately. Writing turns null strings into DBNull, and change
 * tracking tests bit positions that match the column indices to queue only modified key and value
 * columns.
 */
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;
using System;
using System.Collections.Generic;
using System.Data;

namespace OfficeSuite.Organizer.Storage.Repositories
{
    [AutoGenerateRepository(nameof(ApplicationSetting))]
    internal class ApplicationSettingsRepository : KeyValueEntityRepository<ApplicationSetting>
    {
        private Dictionary<SettingColumn, int> columnToIndexMap;

        public ApplicationSettingsRepository(DataContext dataContext)
            : base(dataContext)
        {
        }

        protected override Dictionary<SettingColumn, int> ColumnToIndexMap
        {
            get
            {
                // Built once on first access and reused from the field afterward.
                if (columnToIndexMap == null)
                {
                    columnToIndexMap = new Dictionary<SettingColumn, int>
                    {
                        [SettingColumn.Id] = 0,
                        [SettingColumn.Key] = 1,
                        [SettingColumn.Value] = 2,
                    };
                }
                return columnToIndexMap;
            }
        }

        /// <summary>
        /// The enum's numeric value is the column value, and GetColumnByValue casts it back, so the
        /// two casts must stay in step.
        /// </summary>
        protected override ulong GetColumnValue(SettingColumn column)
            => (ulong)column;

        protected override SettingColumn GetColumnByValue(ulong column)
            => (SettingColumn)column;

        protected override string TableName => "ApplicationSetting";

        protected override ApplicationSetting CreateItem<TDataReader>(ulong id, TDataReader dataReader)
        {
            // Ordinals 1 and 2 match the Key and Value entries of ColumnToIndexMap, and a NULL
            // column gives a null string rather than a GetString call.
            var item = new ApplicationSetting(!dataReader.IsDBNull(1) ? dataReader.GetString(1) : null, !dataReader.IsDBNull(2) ? dataReader.GetString(2) : null);
            SetId(item, id);
            return item;
        }

        protected override Dictionary<SettingColumn, string> CreateMap()
            => new Dictionary<SettingColumn, string>
            {
                [SettingColumn.Id] = "Id",
                [SettingColumn.Key] = "Key",
                [SettingColumn.Value] = "Value",
            };

        protected override object GetValue(ApplicationSetting item, SettingColumn field)
        {
            // Id has no case here, so asking for it throws, as does any other column not listed.
            return
                field switch
                {
                    SettingColumn.Key => (object)item.Key ?? DBNull.Value,
                    SettingColumn.Value => (object)item.Value ?? DBNull.Value,

                    _ => throw new NotImplementedException($"Unsupported type {nameof(SettingColumn)}.{field}"),
                };
        }

        protected override void Set(ApplicationSetting item, in ColumnValue<SettingColumn> value)
            => item.Set(in value);

        protected override void AddToModificationGroups(ApplicationSetting item, ModificationGrouping<SettingColumn> modificationGrouping)
        {
            // Bits 1 and 2 follow the Key and Value indices, so an item with only its Value
            // changed passes just the second check and queues one entry.
            if (IsModified(item, 1ul << 1))
                modificationGrouping.Add(item.Id, SettingColumn.Key, item.Key);

            if (IsModified(item, 1ul << 2))
                modificationGrouping.Add(item.Id, SettingColumn.Value, item.Value);
        }

        /// <summary>
        /// The reader is returned unchanged, so columnsToRead has no effect here.
        /// </summary>
        protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params SettingColumn[] columnsToRead)
            => dbDataReader;
    }
}

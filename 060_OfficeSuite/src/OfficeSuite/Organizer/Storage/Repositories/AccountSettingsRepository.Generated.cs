using System;
using System.Collections.Generic;
using System.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Storage.Repositories;

/// <summary>
/// The members that [AutoGenerateRepository("AccountSetting")] stands for: the mapping of the
/// AccountSetting table (Id, Key, Value), as ApplicationSettingsRepository writes it out for its own.
/// </summary>
partial class AccountSettingsRepository
{
    private Dictionary<SettingColumn, int> columnToIndexMap;

    protected override Dictionary<SettingColumn, int> ColumnToIndexMap => columnToIndexMap ??= new Dictionary<SettingColumn, int>
    {
        [SettingColumn.Id] = 0,
        [SettingColumn.Key] = 1,
        [SettingColumn.Value] = 2,
    };

    protected override ulong GetColumnValue(SettingColumn column) => (ulong)column;

    protected override SettingColumn GetColumnByValue(ulong column) => (SettingColumn)column;

    protected override string TableName => "AccountSetting";

    protected override AccountSetting CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        var item = new AccountSetting(!dataReader.IsDBNull(1) ? dataReader.GetString(1) : null, !dataReader.IsDBNull(2) ? dataReader.GetString(2) : null);
        SetId(item, id);
        return item;
    }

    protected override Dictionary<SettingColumn, string> CreateMap() => new Dictionary<SettingColumn, string>
    {
        [SettingColumn.Id] = "Id",
        [SettingColumn.Key] = "Key",
        [SettingColumn.Value] = "Value",
    };

    protected override object GetValue(AccountSetting item, SettingColumn field) => field switch
    {
        SettingColumn.Key => (object)item.Key ?? DBNull.Value,
        SettingColumn.Value => (object)item.Value ?? DBNull.Value,
        _ => throw new NotImplementedException($"Unsupported type {nameof(SettingColumn)}.{field}"),
    };

    protected override void Set(AccountSetting item, in ColumnValue<SettingColumn> value) => item.Set(in value);

    protected override void AddToModificationGroups(AccountSetting item, ModificationGrouping<SettingColumn> modificationGrouping)
    {
        if (IsModified(item, (ulong)SettingColumn.Key))
            modificationGrouping.Add(item.Id, SettingColumn.Key, item.Key);

        if (IsModified(item, (ulong)SettingColumn.Value))
            modificationGrouping.Add(item.Id, SettingColumn.Value, item.Value);
    }

    protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params SettingColumn[] columnsToRead) => dbDataReader;
}

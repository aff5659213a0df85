/*
 * Keeps ignored email addresses, each a display name and an email, in the IgnoredEmailAddress
 * table on top of the generic DataRepository. The overrides give the base class table and column
 * names, reader positions, per-column values and change tracking. The one added lookup,
 * FindByDisplayNameAndEmail, picks one of two prepared queries that the constructor registers,
 * collects the matching ids and resolves them through Find.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.RepositoryInterfaces;

namespace OfficeSuite.Organizer.Storage.Repositories;

[AutoGenerateRepository("IgnoredEmailAddress")]
internal class IgnoredEmailAddressRepository
    : DataRepository<IgnoredEmailAddress, IgnoredEmailAddressColumn>, IIgnoredEmailAddressRepository
{
    /// <summary>
    /// Filled on first access to ColumnToIndexMap; its positions must agree with the ordinals
    /// CreateItem reads.
    /// </summary>
    private Dictionary<IgnoredEmailAddressColumn, int> columnToIndexMap;

    /// <summary>
    /// InsertIdentity is OR'd into the caller's options, so it is set even when options are passed
    /// explicitly.
    /// </summary>
    public IgnoredEmailAddressRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.Transactionable) : base(dataContext, options | DataRepositoryOptions.InsertIdentity)
    {
        CreatePrepareCommands();
    }

    private void CreatePrepareCommands()
    {
        AddPreparedCommand(nameof(FindByDisplayNameAndEmail), 
                           $@"SELECT ""Id"" FROM {TableName} WHERE {FieldsToColumnNameMap[IgnoredEmailAddressColumn.DisplayName]} = {DataCommand.GetParameterName(0)}
                    AND {FieldsToColumnNameMap[IgnoredEmailAddressColumn.Email]} = {DataCommand.GetParameterName(1)};", 2);
        // A separate query is needed because in SQL a comparison with = NULL is never true, so the
        // first query could never match a NULL DisplayName.
        AddPreparedCommand("FindByDisplayNameIsNullAndEmail", 
                           $@"SELECT ""Id"" FROM {TableName} WHERE {FieldsToColumnNameMap[IgnoredEmailAddressColumn.DisplayName]} IS NULL
                    AND {FieldsToColumnNameMap[IgnoredEmailAddressColumn.Email]} = {DataCommand.GetParameterName(0)};", 1);
    }

    public IReadOnlyList<IgnoredEmailAddress> FindByDisplayNameAndEmail(string displayName,
        string email)
    {
        return Read<IReadOnlyList<IgnoredEmailAddress>>((executionContext) =>
        {
            List<ulong> ids = new List<ulong>();

            DataCommand selectByData = null;

            try
            {
                // A null display name takes the IS NULL query with email as parameter 0; otherwise
                // display name and email bind to parameters 0 and 1.
                if (displayName is not null)
                {
                    selectByData = GetPreparedCommand(executionContext, nameof(FindByDisplayNameAndEmail));
                    // The lock is held until the finally block, so other callers using the same
                    // command object cannot rebind its parameters while this query reads.
                    Monitor.Enter(selectByData);
                    selectByData.SetParameter(0, displayName);
                    selectByData.SetParameter(1, email);
                }
                else
                {
                    selectByData = GetPreparedCommand(executionContext, "FindByDisplayNameIsNullAndEmail");
                    Monitor.Enter(selectByData);
                    selectByData.SetParameter(0, email);
                }
        
                // We do not expect too many recordings this way.
                using IDataReader dataReader = executionContext.ExecuteReader(selectByData);
                while (dataReader.Read())
                {
                    // Ids come back as signed 64-bit values and are cast to ulong.
                    ids.Add((ulong)dataReader.GetInt64(0));
                }
            }
            finally
            {
                Monitor.Exit(selectByData);
            }
            
            // Entities are resolved after the lock is released; an empty id list is passed when
            // nothing matched.
            return Find(ids);
        });
    }

    protected override Dictionary<IgnoredEmailAddressColumn, int> ColumnToIndexMap
    {
        get
        {
            if (columnToIndexMap is null)
            {
                columnToIndexMap = new Dictionary<IgnoredEmailAddressColumn, int>()
                {
                    [IgnoredEmailAddressColumn.Id] = 0,
                    [IgnoredEmailAddressColumn.DisplayName] = 1,
                    [IgnoredEmailAddressColumn.Email] = 2
                };
            }

            return columnToIndexMap;
        }
    }

    protected override ulong GetColumnValue(IgnoredEmailAddressColumn column)
    {
        // Must match the numeric keys AddToModificationGroups passes to IsModified;
        // GetColumnByValue reverses the cast.
        return (ulong)column;
    }

    protected override IgnoredEmailAddressColumn GetColumnByValue(ulong column)
    {
        return (IgnoredEmailAddressColumn)column;
    }

    protected override string TableName { get; } = "IgnoredEmailAddress";

    protected override IgnoredEmailAddress CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        // Columns 1 and 2 are DisplayName and Email, with NULL read as a null string; the id is
        // applied afterward through SetId.
        IgnoredEmailAddress item = new IgnoredEmailAddress(dataReader.IsDBNull(1) == false ? dataReader.GetString(1) : default, 
                                                           dataReader.IsDBNull(2) == false ? dataReader.GetString(2) : default);
        SetId(item, id);
        return item;
    }

    protected override Dictionary<IgnoredEmailAddressColumn, string> CreateMap()
    {
        return new Dictionary<IgnoredEmailAddressColumn, string>()
                    {
                        [IgnoredEmailAddressColumn.Id] = "Id",
                        [IgnoredEmailAddressColumn.DisplayName] = "DisplayName",
                        [IgnoredEmailAddressColumn.Email] = "Email"
                    };
    }

    protected override object GetValue(IgnoredEmailAddress item, IgnoredEmailAddressColumn field)
    {
        switch (field)
        {
            // Null strings become DBNull.Value so they bind as SQL NULL; Id is not listed and
            // reaches the throwing default.
            case IgnoredEmailAddressColumn.DisplayName: return (object)item.DisplayName ?? DBNull.Value;
            case IgnoredEmailAddressColumn.Email: return (object)item.Email ?? DBNull.Value;
            default: throw new NotImplementedException($"Unsupported type IgnoredEmailAddressColumn.{field}");
        }
    }

    protected override void Set(IgnoredEmailAddress item, in ColumnValue<IgnoredEmailAddressColumn> value)
    {
        item.Set(in value);
    }
    
    protected override void AddToModificationGroups(IgnoredEmailAddress item, ModificationGrouping<IgnoredEmailAddressColumn> modificationGrouping)
    {
        // Only columns that IsModified reports are queued, each with its current value and the
        // item's Id.
        if ((IsModified(item, (ulong)IgnoredEmailAddressColumn.DisplayName)))
        {
            modificationGrouping.Add(item.Id, IgnoredEmailAddressColumn.DisplayName, item.DisplayName);
        }
        if ((IsModified(item, (ulong)IgnoredEmailAddressColumn.Email)))
        {
            modificationGrouping.Add(item.Id, IgnoredEmailAddressColumn.Email, item.Email);
        }
    }

    protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params IgnoredEmailAddressColumn[] columnsToRead)
    {
        // The reader is returned as is; columnsToRead does not filter it.
        return dbDataReader;
    }
}

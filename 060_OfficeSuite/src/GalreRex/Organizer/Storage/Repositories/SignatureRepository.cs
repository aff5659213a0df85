/*
 * Stores signatures, each a name, a SignatureFlags type and content, in the Signature table on top
 * of the generic DataRepository. The overrides supply table and column names, reader positions,
 * per-column values and change tracking for updates. The constructor also registers one extra
 * prepared query, which FindByFlags uses to find signatures that share any flag with its argument.
 */
using System;
using System.Collections.Generic;
using System.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.RepositoryInterfaces;

namespace OfficeSuite.Organizer.Storage.Repositories;

[AutoGenerateRepository("Signature")]
internal class SignatureRepository
    : DataRepository<Signature, SignatureColumn>, ISignatureRepository
{
    /// <summary>
    /// Built lazily by ColumnToIndexMap; its positions match the ordinals CreateItem reads.
    /// </summary>
    private Dictionary<SignatureColumn, int> columnToIndexMap;

    /// <summary>
    /// InsertIdentity is always added to the caller's options.
    /// </summary>
    public SignatureRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.Transactionable) : base(dataContext, options | DataRepositoryOptions.InsertIdentity)
    {
        CreatePrepareCommands();
    }

    private void CreatePrepareCommands()
    {
        // Bitwise AND test: a row matches when its Type shares at least one bit with the
        // parameter. Example: Type 5 (101) with flag 4 (100) gives 4 and matches, while flag 2
        // (010) gives 0 and does not.
        AddPreparedCommand("FindIdsByFlags", 
                           $@"SELECT ""Id"" FROM {TableName} WHERE {FieldsToColumnNameMap[SignatureColumn.Type]} & {DataCommand.GetParameterName(0)} > 0;", 1);
    }

    public IReadOnlyList<Signature> FindByFlags(SignatureFlags flag)
    {
        return Read<IReadOnlyList<Signature>>((executionContext) =>
        {
            List<ulong> ids = new List<ulong>();

            DataCommand selectByType = GetPreparedCommand(executionContext, "FindIdsByFlags");

            // Parameter binding and reading happen under the command's lock, so callers sharing
            // the command object cannot interleave.
            lock (selectByType)
            {
                selectByType.SetParameter(0, flag);
        
                // We do not expect too many recordings this way.
                using IDataReader dataReader = executionContext.ExecuteReader(selectByType);
                while (dataReader.Read())
                {
                    ids.Add((ulong)dataReader.GetInt64(0));
                }
            }

            // The ids are turned into entities after the lock is released.
            return Find(ids);
        });
    }

    protected override Dictionary<SignatureColumn, int> ColumnToIndexMap
    {
        get
        {
            if (columnToIndexMap is null)
            {
                columnToIndexMap = new Dictionary<SignatureColumn, int>()
                {
                    [SignatureColumn.Id] = 0,
                    [SignatureColumn.Name] = 1,
                    [SignatureColumn.Type] = 2,
                    [SignatureColumn.Content] = 3
                };
            }

            return columnToIndexMap;
        }
    }

    protected override ulong GetColumnValue(SignatureColumn column)
    {
        return (ulong)column;
    }

    protected override SignatureColumn GetColumnByValue(ulong column)
    {
        return (SignatureColumn)column;
    }

    protected override string TableName { get; } = "Signature";

    protected override Signature CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        // Positions 1–3 are Name, Type and Content. The strings map NULL to null, while Type is
        // read as a 32-bit integer and cast to SignatureFlags.
        Signature item = new Signature(dataReader.IsDBNull(1) == false ? dataReader.GetString(1) : default, 
                                       (SignatureFlags)dataReader.GetInt32(2), 
                                       dataReader.IsDBNull(3) == false ? dataReader.GetString(3) : default);
        SetId(item, id);
        return item;
    }

    protected override Dictionary<SignatureColumn, string> CreateMap()
    {
        return new Dictionary<SignatureColumn, string>()
                    {
                        [SignatureColumn.Id] = "Id",
                        [SignatureColumn.Name] = "Name",
                        [SignatureColumn.Type] = "Type",
                        [SignatureColumn.Content] = "Content"
                    };
    }

    protected override object GetValue(Signature item, SignatureColumn field)
    {
        switch (field)
        {
            case SignatureColumn.Name: return (object)item.Name ?? DBNull.Value;
            // Type is returned as the boxed enum, the strings turn null into DBNull.Value, and Id
            // falls to the throwing default.
            case SignatureColumn.Type: return item.Type;
            case SignatureColumn.Content: return (object)item.Content ?? DBNull.Value;
            default: throw new NotImplementedException($"Unsupported type SignatureColumn.{field}");
        }
    }

    protected override void Set(Signature item, in ColumnValue<SignatureColumn> value)
    {
        item.Set(in value);
    }
    
    protected override void AddToModificationGroups(Signature item, ModificationGrouping<SignatureColumn> modificationGrouping)
    {
        // Only columns reported as modified are queued, with their current values keyed by the
        // item's Id.
        if ((IsModified(item, (ulong)SignatureColumn.Name)))
        {
            modificationGrouping.Add(item.Id, SignatureColumn.Name, item.Name);
        }
        if ((IsModified(item, (ulong)SignatureColumn.Type)))
        {
            modificationGrouping.Add(item.Id, SignatureColumn.Type, item.Type);
        }
        if ((IsModified(item, (ulong)SignatureColumn.Content)))
        {
            modificationGrouping.Add(item.Id, SignatureColumn.Content, item.Content);
        }
    }

    protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params SignatureColumn[] columnsToRead)
    {
        // The reader is returned unchanged, and columnsToRead is ignored.
        return dbDataReader;
    }
}

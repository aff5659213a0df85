using System;
using System.Collections.Generic;
using System.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Enums;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.Repositories;

/// <summary>
/// The MailOperation table (Id, FolderId, MessageIds, OperationType, SourceFolderId, DestinationFolderId, Name, OldName,
/// OldParentId), mapped as the other repositories of the mail store map theirs.
/// </summary>
[AutoGenerateRepository("MailOperation")]
internal class MailOperationRepository : DataRepository<MailOperation, MailOperationColumn>, IMailOperationRepository
{
    private Dictionary<MailOperationColumn, int> columnToIndexMap;

    public MailOperationRepository(DataContext dataContext) : base(dataContext, DataRepositoryOptions.ReturnGeneratedIds)
    {
    }

    protected override Dictionary<MailOperationColumn, int> ColumnToIndexMap => columnToIndexMap ??= new Dictionary<MailOperationColumn, int>
    {
        [MailOperationColumn.Id] = 0,
        [MailOperationColumn.FolderId] = 1,
        [MailOperationColumn.MessageIds] = 2,
        [MailOperationColumn.OperationType] = 3,
        [MailOperationColumn.SourceFolderId] = 4,
        [MailOperationColumn.DestinationFolderId] = 5,
        [MailOperationColumn.Name] = 6,
        [MailOperationColumn.OldName] = 7,
        [MailOperationColumn.OldParentId] = 8,
    };

    protected override ulong GetColumnValue(MailOperationColumn column) => (ulong)column;

    protected override MailOperationColumn GetColumnByValue(ulong column) => (MailOperationColumn)column;

    protected override string TableName => "MailOperation";

    protected override MailOperation CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        var item = new MailOperation((ulong)dataReader.GetInt64(1),
            dataReader.IsDBNull(2) ? null : dataReader.GetString(2),
            (OperationTypes)dataReader.GetInt32(3),
            dataReader.IsDBNull(4) ? null : (ulong?)dataReader.GetInt64(4),
            dataReader.IsDBNull(5) ? null : (ulong?)dataReader.GetInt64(5),
            dataReader.IsDBNull(6) ? null : dataReader.GetString(6),
            dataReader.IsDBNull(7) ? null : dataReader.GetString(7),
            dataReader.IsDBNull(8) ? null : (ulong?)dataReader.GetInt64(8));
        SetId(item, id);
        return item;
    }

    protected override Dictionary<MailOperationColumn, string> CreateMap() => new()
    {
        [MailOperationColumn.Id] = "Id",
        [MailOperationColumn.FolderId] = "FolderId",
        [MailOperationColumn.MessageIds] = "MessageIds",
        [MailOperationColumn.OperationType] = "OperationType",
        [MailOperationColumn.SourceFolderId] = "SourceFolderId",
        [MailOperationColumn.DestinationFolderId] = "DestinationFolderId",
        [MailOperationColumn.Name] = "Name",
        [MailOperationColumn.OldName] = "OldName",
        [MailOperationColumn.OldParentId] = "OldParentId",
    };

    protected override object GetValue(MailOperation item, MailOperationColumn field) => field switch
    {
        MailOperationColumn.FolderId => item.FolderId,
        MailOperationColumn.MessageIds => (object)item.MessageIds ?? DBNull.Value,
        MailOperationColumn.OperationType => (int)item.OperationType,
        MailOperationColumn.SourceFolderId => (object)item.SourceFolderId ?? DBNull.Value,
        MailOperationColumn.DestinationFolderId => (object)item.DestinationFolderId ?? DBNull.Value,
        MailOperationColumn.Name => (object)item.Name ?? DBNull.Value,
        MailOperationColumn.OldName => (object)item.OldName ?? DBNull.Value,
        MailOperationColumn.OldParentId => (object)item.OldParentId ?? DBNull.Value,
        _ => throw new NotImplementedException($"Unsupported type {nameof(MailOperationColumn)}.{field}"),
    };

    protected override void Set(MailOperation item, in ColumnValue<MailOperationColumn> value) => item.Set(in value);

    protected override void AddToModificationGroups(MailOperation item, ModificationGrouping<MailOperationColumn> modificationGrouping)
    {
        foreach (MailOperationColumn column in ColumnToIndexMap.Keys)
        {
            if (column != MailOperationColumn.Id && IsModified(item, (ulong)column))
                modificationGrouping.Add(item.Id, column, GetValue(item, column));
        }
    }

    protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params MailOperationColumn[] columnsToRead) => dbDataReader;
}

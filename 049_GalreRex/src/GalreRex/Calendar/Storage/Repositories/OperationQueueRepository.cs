/*
 * Maps OperationQueueItem rows to the OperationQueue table, which has Id, EntityId, Key and Value
 * columns. The constructor registers one prepared query, while FindByKeyAndIds builds its query on
 * each call. The protected overrides give the base DataRepository the column ordinals,
 * enum-to-name map, per-column getters and setters, and row materialization. CreateItem reads
 * columns by fixed ordinals that must stay in step with ColumnToIndexMap and CreateMap.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Repositories;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace OfficeSuite.Calendar.Storage.Repositories;

[AutoGenerateRepository("OperationQueue")]
public class OperationQueueRepository : DataRepository<OperationQueueItem, OperationQueueItemColumn>, IOperationQueueRepository
{
    /// <summary>
    /// Built on the first read of ColumnToIndexMap and reused afterwards.
    /// </summary>
    private Dictionary<OperationQueueItemColumn, int>? columnToIndexMap;

    public OperationQueueRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.Default)
        : base(dataContext, options)
    {
        // Both filter values are left as parameters (SqlParameter.Next), filled in order: Key
        // first, then Id.
        Query<OperationQueueItemColumn> findByKeyAndAboveIdQuery = new QueryBuilder<OperationQueueItemColumn>()
            .Select(base.SelectPreparedCommandFields)
            .Where(OperationQueueItemColumn.Key, MatchOperator.Equals, SqlParameter.Next)
            .And()
            .Where(OperationQueueItemColumn.Id, MatchOperator.GreaterThan, SqlParameter.Next)
            .Build();

        // FindByKeyAndAboveId must use this exact name to reach the query.
        base.AddPreparedCommand("FindByKeyAndAboveId", findByKeyAndAboveIdQuery);
    }

    /// <summary>
    /// Returns every item with this key whose Id is above id, through the command prepared in
    /// the constructor.
    /// </summary>
    public IReadOnlyList<OperationQueueItem> FindByKeyAndAboveId(string key, ulong id)
    {
        return this.Read(ce =>
        {
            // The array order key, id matches the parameter order of the prepared query.
            return ExecuteReadPreparedCommand("FindByKeyAndAboveId", ce, new object[] { key, id }, null);
        });
    }

    /// <summary>
    /// Returns items with this key whose EntityId is one of ids. Each ulong is boxed to object for
    /// WhereIn, and the values go into the builder directly.
    /// </summary>
    public IReadOnlyList<OperationQueueItem> FindByKeyAndIds(string key, IReadOnlyList<ulong> ids)
    {
        return this.Read(executionContext =>
        {
            Query<OperationQueueItemColumn> query = new QueryBuilder<OperationQueueItemColumn>()
                .Select(base.AllFields)
                .Where(OperationQueueItemColumn.Key, MatchOperator.Equals, key)
                .And()
                .WhereIn(OperationQueueItemColumn.EntityId, ids.Select(ids => (object)ids).ToList())
                .Build();

            using DataCommand command = CreateCommand(executionContext, query);
            // The parameter array is empty because the filter values are already part of the built
            // query. The using disposes the command once the read returns.
            return ExecuteReadCommand(command, executionContext, new object[] { }, null);
        });
    }

    protected override Dictionary<OperationQueueItemColumn, int> ColumnToIndexMap
    {
        get
        {
            // Ordinals are Id 0, EntityId 1, Key 2 and Value 3, the same positions CreateItem
            // reads.
            if (columnToIndexMap == null)
            {
                columnToIndexMap = new Dictionary<OperationQueueItemColumn, int>
                {
                    { OperationQueueItemColumn.Id, 0 },
                    { OperationQueueItemColumn.EntityId, 1 },
                    { OperationQueueItemColumn.Key, 2 },
                    { OperationQueueItemColumn.Value, 3 },
                };
            }

            return columnToIndexMap;
        }
    }

    protected override ulong GetColumnValue(OperationQueueItemColumn column)
    {
        // The enum's numeric value serves as the column value, and GetColumnByValue casts it back,
        // so renumbering the enum changes these values.
        return (ulong)column;
    }

    protected override OperationQueueItemColumn GetColumnByValue(ulong column)
    {
        return (OperationQueueItemColumn)column;
    }

    protected override string TableName
    {
        get
        {
            return "OperationQueue";
        }
    }

    /// <summary>
    /// EntityId is read from ordinal 1 as Int64 and cast to ulong, so a stored -1 becomes
    /// 18446744073709551615. Key and Value are null-checked at ordinals 2 and 3. The Id comes in
    /// separately and is applied through SetId.
    /// </summary>
    protected override OperationQueueItem CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        OperationQueueItem item = new(
            (ulong)dataReader.GetInt64(1),
            dataReader.IsDBNull(2) ? null : dataReader.GetString(2),
            dataReader.IsDBNull(3) ? null : dataReader.GetString(3)
        );

        SetId(item, id);
        return item;
    }

    protected override Dictionary<OperationQueueItemColumn, string> CreateMap()
    {
        return new Dictionary<OperationQueueItemColumn, string>
        {
            { OperationQueueItemColumn.Id, "Id" },
            { OperationQueueItemColumn.EntityId, "EntityId" },
            { OperationQueueItemColumn.Key, "Key" },
            { OperationQueueItemColumn.Value, "Value" },
        };
    }

    /// <summary>
    /// Id has no case, so asking for it throws. Null strings become DBNull.Value so they are
    /// written as SQL NULL.
    /// </summary>
    protected override object GetValue(OperationQueueItem item, OperationQueueItemColumn field)
    {
        switch (field)
        {
            case OperationQueueItemColumn.EntityId:
                return item.EntityId;
            case OperationQueueItemColumn.Key:
                return (object)item.Key ?? DBNull.Value;
            case OperationQueueItemColumn.Value:
                return (object)item.Value ?? DBNull.Value;
            default:
                throw new NotImplementedException($"Unsupported type OperationQueueItemColumn.{field}");
        }
    }

    protected override void Set(OperationQueueItem item, in ColumnValue<OperationQueueItemColumn> value)
    {
        item.Set(in value);
    }

    protected override void AddToModificationGroups(OperationQueueItem item, ModificationGrouping<OperationQueueItemColumn> modificationGrouping)
    {
        // Only columns flagged as modified are added, each keyed by the item's Id. Id itself is
        // never queued for update.
        if (IsModified(item, (ulong)OperationQueueItemColumn.EntityId)) modificationGrouping.Add(item.Id, OperationQueueItemColumn.EntityId, item.EntityId);
        if (IsModified(item, (ulong)OperationQueueItemColumn.Key)) modificationGrouping.Add(item.Id, OperationQueueItemColumn.Key, item.Key);
        if (IsModified(item, (ulong)OperationQueueItemColumn.Value)) modificationGrouping.Add(item.Id, OperationQueueItemColumn.Value, item.Value);
    }

    protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params OperationQueueItemColumn[] columnsToRead)
    {
        // columnsToRead is ignored, and the reader is returned as is. The cast throws
        // InvalidCastException if TDataReader does not implement IDataReader.
        return (IDataReader)dbDataReader;
    }
}

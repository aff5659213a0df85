/*
 * Generic base for index tables that hold one Content text per entity id, keyed by an id column
 * name each subclass supplies. The constructor builds a field-to-column map, derives parallel
 * field and column lists from it and registers five prepared commands. The public methods fetch
 * those commands per execution context to list ids, insert rows one at a time, delete in fixed
 * batches of twenty, replace content and check existence. Writes go through Write and reads
 * through Read.
 */
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace OfficeSuite.Organizer.Storage.Repositories;

public abstract class IndexEntityRepository<T> : BaseDataRepository, IIndexEntityRepository<T>
    where T : IndexEntity
{
    protected abstract string EntityIdColumnName { get; }
    
    protected IReadOnlyList<string> AllFields { get; }

    protected IReadOnlyList<string> AllColumnNamesList { get; }

    protected IReadOnlyDictionary<string, string> FieldsToColumnNameMap { get; }

    /// <summary>
    /// CreateMap and EntityIdColumnName are resolved here during construction, so a subclass
    /// override must not depend on state its own constructor sets.
    /// </summary>
    protected IndexEntityRepository(DataContext dataContext) : base(dataContext, false)
    {
        FieldsToColumnNameMap = CreateMap();
        // Keys and Values of one Dictionary enumerate in the same order, so AllFields[i] and
        // AllColumnNamesList[i] name the same column; Insert relies on this pairing when it fills
        // parameter i.
        AllFields = FieldsToColumnNameMap.Keys.ToList();
        AllColumnNamesList = FieldsToColumnNameMap.Values.ToList();
        CreatePrepareCommands();
    }

    protected virtual Dictionary<string, string> CreateMap()
    {
        return new Dictionary<string, string>()
        {
            [nameof(IndexEntity.EntityId)] = EntityIdColumnName,
            [nameof(IndexEntity.Content)] = "Content",
        };
    }

    
    protected virtual object GetValue(T item, string field)
    {
        return field switch
        {
            nameof(IndexEntity.EntityId) => item.EntityId,
            nameof(IndexEntity.Content) => (object)item.Content ?? DBNull.Value,
            _ => throw new NotImplementedException($"Unsupported column '{field}'")
        };
    }

    private void CreatePrepareCommands()
    {
        AddPreparedCommand("SelectAllIds", SqlStringFactory.CreateSelectAllIds(TableName, EntityIdColumnName), 0);
        AddPreparedCommand(nameof(Insert), SqlStringFactory.CreateInsert(TableName, AllColumnNamesList, false), AllColumnNamesList.Count);
    
        // Each delete statement binds this many ids, and Delete pads the last batch to fill them.
        int deleteByIdParametersCount = 20;
        AddPreparedCommand("DeleteById", SqlStringFactory.CreateDeleteById(TableName, deleteByIdParametersCount, EntityIdColumnName), deleteByIdParametersCount);

        // Registered with two parameters, the new content first and then the entity id, which is
        // the order Update binds them.
        AddPreparedCommand("UpdateContent", SqlStringFactory.CreateUpdateCommand(TableName, FieldsToColumnNameMap[nameof(IndexEntity.Content)], EntityIdColumnName), 2);
        AddPreparedCommand("CountById", 
                           $"SELECT COUNT() FROM {TableName} WHERE {EntityIdColumnName} = {DataCommand.GetParameterName(0)};", 1);
    }

    public IReadOnlyList<ulong> GetAllIds()
    {
        return Read<List<ulong>>((executionContext) =>
        {
            List<ulong> ids = new List<ulong>();
            DataCommand selectAllIds = GetPreparedCommand(executionContext, "SelectAllIds");

            // Holding the command's lock while the reader runs keeps callers that share this
            // command from executing it at the same time.
            lock (selectAllIds)
            {
                using IDataReader dataReader = executionContext.ExecuteReader(selectAllIds);
                while (dataReader.Read())
                {
                    ids.Add((ulong)dataReader.GetInt64(0));
                }
            }

            return ids;
        });
    }

    public void Insert(IReadOnlyList<T> items)
    {
        Write((executionContext) =>
        {
            DataCommand insertData = GetPreparedCommand(executionContext, nameof(Insert));
            int count = items.Count();
            // Each item is a separate execution of the same prepared insert, all inside one Write
            // call.
            for (int j = 0; j < count; j++)
            {
                int columnsCount = AllFields.Count();
                T item = items[j];
                for (int i = 0; i < columnsCount; i++)
                {
                    insertData.SetParameter(i, GetValue(item, AllFields[i]));
                }
                executionContext.ExecuteNonQuery(insertData);
            }
        });
    }

    public void Delete(IReadOnlyList<ulong> ids)
    {
        Write((executionContext) =>
        {
            DataCommand deleteByIdCommand = GetPreparedCommand(executionContext, "DeleteById");
        
            int count = ids.Count;
            // Example with 45 ids and 20 parameters: the batches cover ids 0–19, 20–39 and 40–44,
            // and the last one binds 15 padding zeros; i advances by the parameter count, not by
            // the number of ids used.
            for (int i = 0; i < count;)
            {
                for (int j = 0; j < deleteByIdCommand.ParametersCount; j++)
                {
                    int actualIndex = i + j;
                    if (actualIndex < count)
                    {
                        deleteByIdCommand.SetParameter(j, ids[actualIndex]);
                    }
                    else
                    {
                        deleteByIdCommand.SetParameter(j, 0);
                    }
                }
                executionContext.ExecuteNonQuery(deleteByIdCommand);
                i += deleteByIdCommand.ParametersCount;
            }
        });
    }

    public void Update(ulong entityId, string content)
    {
        Write((executionContext) =>
        {
            DataCommand updateData = GetPreparedCommand(executionContext, "UpdateContent");
            updateData.SetParameter(0, content);
            updateData.SetParameter(1, entityId);
            executionContext.ExecuteNonQuery(updateData);
        });
    }

    public bool Exists(ulong entityId)
    {
        return Read<bool>((executionContext) =>
            {
                DataCommand selectData = GetPreparedCommand(executionContext, "CountById");
                
                lock (selectData)
                {
                    selectData.SetParameter(0, entityId);
                    
                    using IDataReader dataReader = executionContext.ExecuteReader(selectData);
                    // A COUNT query without grouping yields exactly one row, so the result of Read
                    // is not checked.
                    dataReader.Read();
                    return dataReader.GetInt32(0) > 0;
                }
            });
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Data;

/// <summary>
/// Stores items of one type in one table. A subclass maps the columns (<see cref="CreateMap"/>,
/// <see cref="ColumnToIndexMap"/>, whose index 0 is the id), reads an item from a row
/// (<see cref="CreateItem"/>) and hands out its values and changes. Items read are kept in a cache
/// unless <see cref="DataRepositoryOptions.DisableCache"/> is given. Every value goes to SQLite as a
/// parameter.
/// </summary>
public abstract partial class DataRepository<T, TColumn> : BaseDataRepository, IDataRepository<T, TColumn>
    where T : DataItem where TColumn : Enum
{
    /// <summary>
    /// SQLite takes at most 999 parameters a statement.
    /// </summary>
    private const int MaxInParameters = 900;

    private readonly DataRepositoryOptions options;
    private readonly SharedCache cache;
    private IReadOnlyDictionary<TColumn, string> fieldsToColumnNameMap;
    private IReadOnlyList<TColumn> allFields;

    protected DataRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.None)
        : this(dataContext, new SharedCache(false), options)
    {
    }

    protected DataRepository(DataContext dataContext, SharedCache sharedCache, DataRepositoryOptions options = DataRepositoryOptions.None)
        : base(dataContext, !options.HasFlag(DataRepositoryOptions.DisableCache))
    {
        this.options = options;
        cache = sharedCache;
    }

    protected abstract Dictionary<TColumn, int> ColumnToIndexMap { get; }

    protected abstract ulong GetColumnValue(TColumn column);

    protected abstract TColumn GetColumnByValue(ulong column);

    protected abstract T CreateItem<TDataReader>(ulong id, TDataReader dataReader) where TDataReader : IDataReader;

    protected abstract Dictionary<TColumn, string> CreateMap();

    protected abstract object GetValue(T item, TColumn field);

    protected abstract void Set(T item, in ColumnValue<TColumn> value);

    protected abstract void AddToModificationGroups(T item, ModificationGrouping<TColumn> modificationGrouping);

    protected abstract IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params TColumn[] columnsToRead) where TDataReader : IDataReader;

    protected IReadOnlyDictionary<TColumn, string> FieldsToColumnNameMap => fieldsToColumnNameMap ??= CreateMap();

    /// <summary>
    /// Every column in the order of <see cref="ColumnToIndexMap"/>, the id first.
    /// </summary>
    protected IReadOnlyList<TColumn> AllFields => allFields ??= ColumnToIndexMap.OrderBy(pair => pair.Value).Select(pair => pair.Key).ToList();

    protected TColumn IdColumn => AllFields[0];

    /// <summary>
    /// The columns that the prepared reads of the repository select: all of them.
    /// </summary>
    protected IReadOnlyList<TColumn> SelectPreparedCommandFields => AllFields;

    /// <summary>
    /// The database gives new items their ids instead of the repository.
    /// </summary>
    protected bool IsAutoIncrement => options.HasFlag(DataRepositoryOptions.AutoIncrementedPrimaryKey);

    protected static bool AreEqual(TColumn column1, TColumn column2) => EqualityComparer<TColumn>.Default.Equals(column1, column2);

    protected static void SetId(T item, ulong id) => item.Id = id;

    protected static bool IsModified(T item, ulong modification) => item.HasModification(modification);

    #region Change hooks

    protected virtual void OnBeforeReadExecuted()
    {
    }

    protected virtual void OnAddingItemsInTransaction(IReadOnlyList<T> items)
    {
    }

    protected virtual void OnAddedItemsInTransaction(IReadOnlyList<T> items)
    {
    }

    protected virtual void OnAddedItemsCommitted(IReadOnlyList<T> items)
    {
    }

    protected virtual void OnModifyingItemsInTransaction(Dictionary<ulong, List<ColumnValue<TColumn>>> values, Dictionary<TColumn, NullableDictionary<object, List<ulong>>> groupValuesByColumn, Dictionary<TColumn, List<ulong>> groupIdsByColumn, out object context)
    {
        context = null;
    }

    protected virtual void OnModifedItemsInTransaction(Dictionary<ulong, List<ColumnValue<TColumn>>> groupByItemId, Dictionary<TColumn, NullableDictionary<object, List<ulong>>> groupValuesByColumn, Dictionary<TColumn, List<ulong>> groupIdsByColumn, object context)
    {
    }

    protected virtual void OnModifedItemsCommitted(Dictionary<ulong, List<ColumnValue<TColumn>>> values, Dictionary<TColumn, NullableDictionary<object, List<ulong>>> groupValuesByColumn, Dictionary<TColumn, List<ulong>> groupIdsByColumn, object context)
    {
    }

    protected virtual void OnRemovingItemsInTransaction(IReadOnlyList<T> items, out IReadOnlyList<ulong> ids, out object context)
    {
        ids = null;
        context = null;
    }

    protected virtual void OnRemovedItemsInTransaction(IReadOnlyList<ulong> ids, object context)
    {
    }

    protected virtual void OnRemovedItemsCommitted(IReadOnlyList<ulong> ids, object context)
    {
    }

    /// <summary>
    /// Called with the items that a read returns, before they are handed out.
    /// </summary>
    protected virtual void OnItemsMaterialized(IReadOnlyList<T> items)
    {
    }

    internal virtual void OnAddedItemIdsAsAttached(IReadOnlyList<ulong> ids)
    {
    }

    public override void NotifyItemIdsAdded(IReadOnlyList<ulong> ids) => OnAddedItemIdsAsAttached(ids);

    #endregion

    #region Cache

    protected void RemoveFromCache(IReadOnlyList<ulong> ids)
    {
        foreach (ulong id in ids)
        {
            cache.Remove(id);
        }
    }

    /// <summary>
    /// The copy of the item that the cache keeps; the cache hands out copies of it in turn.
    /// </summary>
    protected virtual object PrepareItemForCache(T item) => item.Clone();

    /// <summary>
    /// Reads the items of a query's result, caches them and adds them to results.
    /// </summary>
    protected void MaterializeItems(IDataReader dbDataReader, IExecutionContext executionContext, List<T> results)
    {
        IDataReader dataReader = CreateDataReader(dbDataReader, AllFields.ToArray());
        int idIndex = ColumnToIndexMap[IdColumn];
        var items = new List<T>();
        while (dataReader.Read())
        {
            items.Add(CreateItem((ulong)dataReader.GetInt64(idIndex), dataReader));
        }
        OnItemsMaterialized(items);
        foreach (T item in items)
        {
            AddToCache(item);
        }
        results.AddRange(items);
    }

    private void AddToCache(T item)
    {
        if (CacheEnabled && item.PartialLoadFlags == 0)
        {
            cache.Remove(item.Id);
            cache.Add(item.Id, PrepareItemForCache(item));
        }
    }

    #endregion

    #region Writing

    public void Insert(T item) => Insert(new[] { item });

    public virtual void Insert(IReadOnlyList<T> items)
    {
        if (items.Count == 0)
        {
            return;
        }

        Write(executionContext =>
        {
            OnAddingItemsInTransaction(items);
            InsertItems(items, executionContext);
            OnAddedItemsInTransaction(items);
        });
        AfterInsertCommitted(items);
    }

    private void InsertItems(IReadOnlyList<T> items, IExecutionContext executionContext)
    {
        IReadOnlyList<string> columnNames = AllFields.Select(column => FieldsToColumnNameMap[column]).ToList();
        string sql = SqlStringFactory.CreateInsert(TableName, columnNames, IsAutoIncrement);

        using DataCommand command = CreateCommand(executionContext, sql, columnNames.Count);
        foreach (T item in items)
        {
            bool newId = !IsAutoIncrement && item.IsNew;
            if (newId)
            {
                SetId(item, GetNextUniqueId(executionContext));
            }

            command.SetParameter(0, IsAutoIncrement && item.IsNew ? null : item.Id);
            for (int i = 1; i < AllFields.Count; i++)
            {
                command.SetParameter(i, GetValue(item, AllFields[i]));
            }

            try
            {
                if (IsAutoIncrement)
                {
                    SetId(item, Convert.ToUInt64(executionContext.ExecuteScalar(command)));
                }
                else
                {
                    executionContext.ExecuteNonQuery(command);
                }
            }
            catch
            {
                if (newId)
                {
                    SetId(item, 0);
                }
                throw;
            }
        }
    }

    private void AfterInsertCommitted(IReadOnlyList<T> items)
    {
        foreach (T item in items)
        {
            item.ClearModifications();
            AddToCache(item);
        }
        OnAddedItemsCommitted(items);
    }

    public void Update(T item) => Update(new[] { item });

    /// <summary>
    /// Writes the changed columns of each item; items without changes are left alone.
    /// </summary>
    public virtual void Update(IReadOnlyList<T> items)
    {
        var grouping = new ModificationGrouping<TColumn>();
        foreach (T item in items)
        {
            AddToModificationGroups(item, grouping);
        }
        if (grouping.GroupValuesById.Count == 0)
        {
            return;
        }

        object context = null;
        Write(executionContext =>
        {
            OnModifyingItemsInTransaction(grouping.GroupValuesById, grouping.GroupValuesByColumn, grouping.GroupIdsByColumn, out context);
            foreach (KeyValuePair<ulong, List<ColumnValue<TColumn>>> itemValues in grouping.GroupValuesById)
            {
                UpdateItem(itemValues.Key, itemValues.Value, executionContext);
            }
            // Reads in the rest of the transaction see the rows as written, not the cached copies.
            RemoveFromCache(grouping.GroupValuesById.Keys.ToList());
            OnModifedItemsInTransaction(grouping.GroupValuesById, grouping.GroupValuesByColumn, grouping.GroupIdsByColumn, context);
        });

        foreach (T item in items)
        {
            item.ClearModifications();
            AddToCache(item);
        }
        OnModifedItemsCommitted(grouping.GroupValuesById, grouping.GroupValuesByColumn, grouping.GroupIdsByColumn, context);
    }

    private void UpdateItem(ulong id, List<ColumnValue<TColumn>> values, IExecutionContext executionContext)
    {
        var builder = new StringBuilder("UPDATE");
        builder.AppendTableName(TableName, true, true);
        builder.Append("SET");
        for (int i = 0; i < values.Count; i++)
        {
            builder.AppendColumnEqualsParameter(FieldsToColumnNameMap[values[i].Column], i, true, false);
            if (i + 1 < values.Count)
            {
                builder.AppendComma(false);
            }
        }
        builder.AppendWhere();
        builder.AppendColumnEqualsParameter(FieldsToColumnNameMap[IdColumn], values.Count, false, false);
        builder.Append(';');

        using DataCommand command = CreateCommand(executionContext, builder.ToString(), values.Count + 1);
        for (int i = 0; i < values.Count; i++)
        {
            command.SetParameter(i, values[i].Value ?? DBNull.Value);
        }
        command.SetParameter(values.Count, id);
        executionContext.ExecuteNonQuery(command);
    }

    /// <summary>
    /// Inserts the new items (those without an id) and updates the others.
    /// </summary>
    /// <summary>
    /// Inserts the new items of a collection, updates the others and deletes the removed ones.
    /// </summary>
    public void ApplyCollectionState(CollectionState<T> collectionState)
    {
        Insert(collectionState.NewEntities);
        Update(collectionState.UpdatedEntities);
        Delete(collectionState.DeletedEntities);
    }

    public void InsertOrUpdate(IReadOnlyList<T> items)
    {
        List<T> newItems = items.Where(item => item.IsNew).ToList();
        List<T> storedItems = items.Where(item => !item.IsNew).ToList();
        if (newItems.Count > 0)
        {
            Insert(newItems);
        }
        if (storedItems.Count > 0)
        {
            Update(storedItems);
        }
    }

    public void Delete(T item) => Delete(new[] { item });

    public void Delete(IReadOnlyList<T> items)
    {
        if (items.Count == 0)
        {
            return;
        }

        IReadOnlyList<ulong> ids = null;
        object context = null;
        Write(executionContext =>
        {
            OnRemovingItemsInTransaction(items, out ids, out context);
            ids ??= items.Select(item => item.Id).ToList();
            DeleteIds(ids, executionContext);
            OnRemovedItemsInTransaction(ids, context);
        });
        RemoveFromCache(ids);
        OnRemovedItemsCommitted(ids, context);
    }

    private void DeleteIds(IReadOnlyList<ulong> ids, IExecutionContext executionContext)
    {
        foreach (IReadOnlyList<ulong> chunk in Chunk(ids))
        {
            using DataCommand command = CreateCommand(executionContext, SqlStringFactory.CreateDeleteById(TableName, chunk.Count, FieldsToColumnNameMap[IdColumn]), chunk.Count);
            SetParameters(command, chunk);
            executionContext.ExecuteNonQuery(command);
        }
    }

    #endregion

    #region Reading

    public IEnumerable<T> AsEnumerable()
        => Select(SqlStringFactory.CreateSelectAll(TableName, AllColumnNames), Array.Empty<object>(), null);

    public T Find(ulong id) => Find(new[] { id }).FirstOrDefault();

    /// <summary>
    /// The items stored under the ids; cached items are returned as they are.
    /// </summary>
    public IReadOnlyList<T> Find(IReadOnlyList<ulong> ids)
    {
        var found = new List<T>(ids.Count);
        var missing = new List<ulong>();
        foreach (ulong id in ids)
        {
            if (CacheEnabled && cache.TryGet(id, out object cached))
            {
                found.Add((T)((T)cached).Clone());
            }
            else
            {
                missing.Add(id);
            }
        }
        if (found.Count > 0)
        {
            OnItemsMaterialized(found.ToList());
        }

        foreach (IReadOnlyList<ulong> chunk in Chunk(missing))
        {
            found.AddRange(Select(SqlStringFactory.CreateSelectWhereIn(TableName, AllColumnNames, FieldsToColumnNameMap[IdColumn], chunk.Count), chunk.Cast<object>().ToList(), null));
        }
        return found;
    }

    public IReadOnlyList<T> Find(TColumn column, object value)
        => value == null
            ? Select(SqlStringFactory.CreateSelectWhereColumnIsNull(TableName, AllColumnNames, FieldsToColumnNameMap[column]), Array.Empty<object>(), null)
            : Select(SqlStringFactory.CreateSelectWhereColumnEqualsValue(TableName, AllColumnNames, FieldsToColumnNameMap[column]), new[] { value }, null);

    public IReadOnlyList<T> Find(TColumn column1, object value1, LogicalOperator logicalOperator, TColumn column2, object value2)
    {
        var builder = new StringBuilder("SELECT");
        builder.AppendColumnNames(AllColumnNames, true, true);
        builder.AppendFrom();
        builder.AppendTableName(TableName, true, true);
        builder.AppendWhere();
        builder.AppendColumnEqualsParameter(FieldsToColumnNameMap[column1], 0, false, true);
        builder.Append(SqlStringFactory.GetLogicalOperatorString(logicalOperator));
        builder.AppendColumnEqualsParameter(FieldsToColumnNameMap[column2], 1, true, false);
        builder.Append(';');
        return Select(builder.ToString(), new[] { value1, value2 }, null);
    }

    public IReadOnlyList<T> FindWhereIn<TValue>(TColumn column, IReadOnlyList<TValue> values)
        => FindPartialWhereIn(column, values, null);

    public IReadOnlyList<T> FindPartial(IReadOnlyList<ulong> ids, IReadOnlyList<TColumn> readColumns)
        => FindPartialWhereIn(IdColumn, ids, readColumns);

    public IReadOnlyList<T> FindPartial(TColumn column, object value, IReadOnlyList<TColumn> readColumns)
        => Select(SqlStringFactory.CreateSelectWhereColumnEqualsValue(TableName, GetColumnNames(readColumns), FieldsToColumnNameMap[column]), new[] { value }, readColumns);

    public IReadOnlyList<T> FindPartialWhereIn<TValue>(TColumn column, IReadOnlyList<TValue> values, IReadOnlyList<TColumn> readColumns)
    {
        var found = new List<T>();
        foreach (IReadOnlyList<TValue> chunk in Chunk(values))
        {
            found.AddRange(Select(SqlStringFactory.CreateSelectWhereIn(TableName, GetColumnNames(readColumns), FieldsToColumnNameMap[column], chunk.Count), chunk.Cast<object>().ToList(), readColumns));
        }
        return found;
    }

    public IReadOnlyList<T> GetAllPartial(IReadOnlyList<TColumn> readColumns)
        => Select(SqlStringFactory.CreateSelectAll(TableName, GetColumnNames(readColumns)), Array.Empty<object>(), readColumns);

    public IReadOnlyList<ulong> GetAllIds()
        => SelectIds(SqlStringFactory.CreateSelectAllIds(TableName, FieldsToColumnNameMap[IdColumn]), Array.Empty<object>());

    public IReadOnlyList<ulong> FindIds(TColumn column, object value)
    {
        var builder = new StringBuilder("SELECT");
        builder.AppendColumnName(FieldsToColumnNameMap[IdColumn], true, true);
        builder.AppendFrom();
        builder.AppendTableName(TableName, true, true);
        builder.AppendWhere();
        builder.AppendColumnEqualsParameter(FieldsToColumnNameMap[column], 0, false, false);
        builder.Append(';');
        return SelectIds(builder.ToString(), new[] { value });
    }

    public IReadOnlyList<ulong> FindIdsWhereIn<TValue>(TColumn column, IReadOnlyList<TValue> values)
    {
        var ids = new List<ulong>();
        foreach (IReadOnlyList<TValue> chunk in Chunk(values))
        {
            ids.AddRange(SelectIds(CreateSelectIdsWhereIn(column, chunk.Count, false), chunk.Cast<object>().ToList()));
        }
        return ids;
    }

    /// <summary>
    /// The ids whose column holds none of the values; all values go in one statement, as the
    /// condition cannot be split.
    /// </summary>
    public IReadOnlyList<ulong> FindIdsWhereNotIn<TValue>(TColumn column, IReadOnlyList<TValue> values)
        => SelectIds(CreateSelectIdsWhereIn(column, values.Count, true), values.Cast<object>().ToList());

    private string CreateSelectIdsWhereIn(TColumn column, int count, bool inverse)
    {
        var builder = new StringBuilder("SELECT");
        builder.AppendColumnName(FieldsToColumnNameMap[IdColumn], true, true);
        builder.AppendFrom();
        builder.AppendTableName(TableName, true, true);
        builder.AppendWhere();
        builder.AppendColumnName(FieldsToColumnNameMap[column], false, true);
        builder.Append(inverse ? "NOT IN" : "IN");
        builder.AppendInParamsList(count, true);
        builder.Append(';');
        return builder.ToString();
    }

    private IReadOnlyList<string> AllColumnNames => AllFields.Select(column => FieldsToColumnNameMap[column]).ToList();

    /// <summary>
    /// The names of the columns to read, the id always first; all of them when none are given.
    /// </summary>
    private IReadOnlyList<string> GetColumnNames(IReadOnlyList<TColumn> readColumns)
        => readColumns == null ? AllColumnNames : GetReadColumns(readColumns).Select(column => FieldsToColumnNameMap[column]).ToList();

    private List<TColumn> GetReadColumns(IReadOnlyList<TColumn> readColumns)
        => new[] { IdColumn }.Concat(readColumns.Where(column => !AreEqual(column, IdColumn))).ToList();

    private List<T> Select(string sql, IReadOnlyList<object> parameters, IReadOnlyList<TColumn> readColumns)
    {
        OnBeforeReadExecuted();
        return Read(executionContext =>
        {
            using DataCommand command = CreateCommand(executionContext, sql, parameters.Count);
            return ExecuteReadCommand(command, executionContext, parameters, readColumns);
        });
    }

    private string BuildQueryString(Query<TColumn> query) => new QueryStringBuilder<TColumn>(TableName, FieldsToColumnNameMap).Build(query);

    protected void AddPreparedCommand(string name, Query<TColumn> query)
        => AddPreparedCommand(name, BuildQueryString(query), query.ParametersCount);

    protected DataCommand CreateCommand(IExecutionContext executionContext, Query<TColumn> query)
        => CreateCommand(executionContext, BuildQueryString(query), query.ParametersCount);

    protected List<T> ExecuteReadPreparedCommand(string name, IExecutionContext executionContext, IReadOnlyList<object> parameters = null, IReadOnlyList<TColumn> readColumns = null)
        => ExecuteReadCommand(GetPreparedCommand(executionContext, name), executionContext, parameters, readColumns);

    protected IReadOnlyList<ulong> ExecuteReadIdsPreparedCommand(string name, IExecutionContext executionContext, IReadOnlyList<object> parameters = null)
    {
        DataCommand command = GetPreparedCommand(executionContext, name);
        SetParameters(command, parameters ?? Array.Empty<object>());
        var ids = new List<ulong>();
        using IDataReader dataReader = executionContext.ExecuteReader(command);
        while (dataReader.Read())
        {
            ids.Add((ulong)dataReader.GetInt64(0));
        }
        return ids;
    }

    /// <summary>
    /// Reads the items that the command selects: the given columns, the id always first, or all of
    /// them when none are given. Items selected by their id alone are loaded in full.
    /// </summary>
    protected List<T> ExecuteReadCommand(DataCommand command, IExecutionContext executionContext, IReadOnlyList<object> parameters = null, IReadOnlyList<TColumn> readColumns = null)
    {
        List<TColumn> columns = readColumns == null ? null : GetReadColumns(readColumns);
        List<int> indexMappings = columns?.SelectMany((column, position) => new[] { ColumnToIndexMap[column], position }).ToList();
        ulong partialLoadFlags = columns == null ? 0 : AllFields.Where(column => !columns.Contains(column)).Aggregate(0ul, (flags, column) => flags | GetColumnValue(column));

        var items = new List<T>();
        SetParameters(command, parameters ?? Array.Empty<object>());
        using (IDataReader dbDataReader = executionContext.ExecuteReader(command, CommandBehavior.Default, indexMappings))
        {
            IDataReader dataReader = CreateDataReader(dbDataReader, columns?.ToArray() ?? AllFields.ToArray());
            int idIndex = ColumnToIndexMap[IdColumn];
            while (dataReader.Read())
            {
                T item = CreateItem((ulong)dataReader.GetInt64(idIndex), dataReader);
                item.PartialLoadFlags = partialLoadFlags;
                items.Add(item);
            }
        }

        if (columns?.Count == 1)
        {
            return Find(items.Select(item => item.Id).ToList()).ToList();
        }
        for (int i = 0; i < items.Count; i++)
        {
            AddToCache(items[i]);
        }
        OnItemsMaterialized(items);
        return items;
    }

    private IReadOnlyList<ulong> SelectIds(string sql, IReadOnlyList<object> parameters)
    {
        OnBeforeReadExecuted();
        return Read(executionContext =>
        {
            var ids = new List<ulong>();
            using DataCommand command = CreateCommand(executionContext, sql, parameters.Count);
            SetParameters(command, parameters);
            using IDataReader dataReader = executionContext.ExecuteReader(command);
            while (dataReader.Read())
            {
                ids.Add((ulong)dataReader.GetInt64(0));
            }
            return ids;
        });
    }

    private static void SetParameters<TValue>(DataCommand command, IReadOnlyList<TValue> values)
    {
        for (int i = 0; i < values.Count; i++)
        {
            command.SetParameter(i, values[i]);
        }
    }

    private static IEnumerable<IReadOnlyList<TValue>> Chunk<TValue>(IReadOnlyList<TValue> values)
    {
        for (int start = 0; start < values.Count; start += MaxInParameters)
        {
            yield return values.Skip(start).Take(MaxInParameters).ToList();
        }
    }

    #endregion
}

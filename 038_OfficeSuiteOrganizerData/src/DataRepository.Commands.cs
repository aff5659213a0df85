using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace OfficeSuite.Organizer.Data;

/// <summary>
/// Reading through commands that a repository writes itself, and copying rows (insert-select).
/// </summary>
public abstract partial class DataRepository<T, TColumn>
{
    /// <summary>
    /// The column names of a full row, in the order that CreateItem reads them.
    /// </summary>
    protected IReadOnlyList<string> SelectPreparedCommandColumns => AllColumnNames;

    /// <summary>
    /// Runs a SELECT of full rows (or of <paramref name="readColumns"/>, in their order) with the given values as its
    /// parameters.
    /// </summary>
    protected IReadOnlyList<T> ExecuteReadCommand(DataCommand command, IExecutionContext executionContext, object[] parameters = null, IReadOnlyList<TColumn> readColumns = null)
    {
        List<TColumn> columns = readColumns == null ? null : GetReadColumns(readColumns);
        List<int> indexMappings = columns?.SelectMany((column, position) => new[] { ColumnToIndexMap[column], position }).ToList();
        ulong partialLoadFlags = columns == null ? 0 : AllFields.Where(column => !columns.Contains(column)).Aggregate(0ul, (flags, column) => flags | GetColumnValue(column));
        SetParameters(command, parameters ?? Array.Empty<object>());

        var items = new List<T>();
        using IDataReader dbDataReader = executionContext.ExecuteReader(command, CommandBehavior.Default, indexMappings);
        IDataReader dataReader = CreateDataReader(dbDataReader, columns?.ToArray() ?? AllFields.ToArray());
        int idIndex = ColumnToIndexMap[IdColumn];
        while (dataReader.Read())
        {
            T item = CreateItem((ulong)dataReader.GetInt64(idIndex), dataReader);
            item.PartialLoadFlags = partialLoadFlags;
            items.Add(item);
        }

        return items;
    }

    protected IReadOnlyList<T> ExecuteReadPreparedCommand(string name, IExecutionContext executionContext, object[] parameters)
        => ExecuteReadCommand(GetPreparedCommand(executionContext, name), executionContext, parameters);

    /// <summary>
    /// Copies the rows whose <paramref name="whereColumn"/> is one of <paramref name="values"/> as new rows and returns
    /// their ids. An override replaces a column's value; one that is a Func&lt;object, object&gt; maps the old value.
    /// </summary>
    protected IReadOnlyList<ulong> InsertSelect(IExecutionContext executionContext, TColumn whereColumn, IReadOnlyList<ulong> values, IReadOnlyDictionary<TColumn, object> columnValueOverrides)
        => InsertSelect<ulong>(executionContext, whereColumn, values, columnValueOverrides);

    protected IReadOnlyList<TId> InsertSelect<TId>(IExecutionContext executionContext, TColumn whereColumn, IReadOnlyList<ulong> values, IReadOnlyDictionary<TColumn, object> columnValueOverrides)
        => CopyRows<TId>(executionContext, null, whereColumn, values, columnValueOverrides);

    /// <summary>
    /// The same copy, into the table of the same name in an attached database.
    /// </summary>
    protected IReadOnlyList<ulong> InsertSelect<TTarget>(TTarget attachedDatabase, TColumn whereColumn, IReadOnlyList<ulong> values, IReadOnlyDictionary<TColumn, object> columnValueOverrides) where TTarget : IAttachTarget
        => InsertSelect<TTarget, ulong>(attachedDatabase, whereColumn, values, columnValueOverrides);

    protected IReadOnlyList<TId> InsertSelect<TTarget, TId>(TTarget attachedDatabase, TColumn whereColumn, IReadOnlyList<ulong> values, IReadOnlyDictionary<TColumn, object> columnValueOverrides) where TTarget : IAttachTarget
        => Write(executionContext => CopyRows<TId>(executionContext, attachedDatabase.SchemaName, whereColumn, values, columnValueOverrides));

    private IReadOnlyList<TId> CopyRows<TId>(IExecutionContext executionContext, string schemaName, TColumn whereColumn, IReadOnlyList<ulong> values, IReadOnlyDictionary<TColumn, object> columnValueOverrides)
    {
        List<TColumn> columns = AllFields.Skip(1).ToList();
        var sql = new StringBuilder("INSERT INTO");
        if (schemaName == null)
        {
            sql.AppendTableName(TableName);
        }
        else
        {
            sql.AppendTableName(schemaName, TableName, true, true);
        }

        sql.Append('(').AppendColumnNames(columns.Select(column => FieldsToColumnNameMap[column]).ToList(), false, false);
        sql.Append(") VALUES").AppendInParamsList(columns.Count, true);
        sql.Append("; SELECT last_insert_rowid();");

        var ids = new List<TId>();
        using DataCommand command = CreateCommand(executionContext, sql.ToString(), columns.Count);
        foreach (T row in FindWhereIn(whereColumn, values))
        {
            for (int i = 0; i < columns.Count; i++)
            {
                object value = GetValue(row, columns[i]);
                if (columnValueOverrides != null && columnValueOverrides.TryGetValue(columns[i], out object valueOverride))
                {
                    value = valueOverride is Func<object, object> map ? map(value) : valueOverride;
                }

                command.SetParameter(i, value);
            }

            ids.Add((TId)Convert.ChangeType(executionContext.ExecuteScalar(command), typeof(TId)));
        }

        return ids;
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace OfficeSuite.Organizer.Data;

/// <summary>
/// The column list of the repositories' own SELECTs, and copying rows (insert-select).
/// </summary>
public abstract partial class DataRepository<T, TColumn>
{
    /// <summary>
    /// The column names of a full row, in the order that CreateItem reads them.
    /// </summary>
    protected IReadOnlyList<string> SelectPreparedCommandColumns => AllColumnNames;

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

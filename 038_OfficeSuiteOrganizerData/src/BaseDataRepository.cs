using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Data;

/// <summary>
/// A table of a <see cref="DataContext"/>: runs reads and writes through the context and keeps the
/// table's prepared commands, named per table.
/// </summary>
public abstract class BaseDataRepository : IAttachTarget, IRepository, IDataSource, INextUniqueIdProvider
{
    protected BaseDataRepository(DataContext dataContext, bool cacheEnabled)
    {
        DataContext = dataContext;
        CacheEnabled = cacheEnabled;
    }

    protected DataContext DataContext { get; }

    protected bool CacheEnabled { get; }

    protected abstract string TableName { get; }

    public string FileName => DataContext.FileName;

    public string SchemaName => DataContext.SchemaName;

    public Transaction BeginTransaction() => DataContext.BeginTransaction();

    public virtual void NotifyItemIdsAdded(IReadOnlyList<ulong> ids)
    {
    }

    protected TResult Read<TResult>(Func<IExecutionContext, TResult> action) => DataContext.Read(action);

    protected TResult Write<TResult>(Func<IExecutionContext, TResult> action) => DataContext.Write(action);

    protected void Write(Action<IExecutionContext> action) => DataContext.Write<object>(executionContext =>
    {
        action(executionContext);
        return null;
    });

    private string GetCommandName(string name) => TableName + "." + name;

    protected void AddPreparedCommand(string name, string sql, int numParameters = 0)
        => DataContext.AddPreparedCommand(GetCommandName(name), sql, numParameters);

    protected DataCommand GetPreparedCommand(IExecutionContext executionContext, string name)
        => DataContext.GetPreparedCommand(GetCommandName(name), executionContext);

    /// <summary>
    /// The named command, which <paramref name="addCommand"/> adds the first time it is asked for.
    /// </summary>
    protected DataCommand GetOrAddPreparedCommand(IExecutionContext executionContext, string name, Action addCommand)
    {
        lock (this)
        {
            DataCommand command = GetPreparedCommand(executionContext, name);
            if (command == null)
            {
                addCommand();
                command = GetPreparedCommand(executionContext, name);
            }
            return command;
        }
    }

    protected DataCommand CreateCommand(IExecutionContext executionContext, string sql, int numParameters = 0)
        => DataContext.CreateCommand(executionContext, sql, numParameters);

    /// <summary>
    /// The id after the largest one stored in the table of this repository in the given schema.
    /// </summary>
    public ulong GetNextUniqueId(DataContext currentDataContext, string schemaName, IExecutionContext executionContext)
    {
        var builder = new System.Text.StringBuilder("SELECT IFNULL(MAX([Id]), 0) + 1 FROM");
        if (string.IsNullOrEmpty(schemaName))
        {
            builder.AppendTableName(TableName, true, false);
        }
        else
        {
            builder.AppendTableName(schemaName, TableName, true, false);
        }
        builder.Append(';');

        using DataCommand command = currentDataContext.CreateCommand(executionContext, builder.ToString(), 0);
        return Convert.ToUInt64(executionContext.ExecuteScalar(command));
    }

    protected ulong GetNextUniqueId(IExecutionContext executionContext)
        => GetNextUniqueId(DataContext, null, executionContext);
}

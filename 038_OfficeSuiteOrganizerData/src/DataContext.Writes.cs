using System;
using System.Threading;

namespace OfficeSuite.Organizer.Data;

public partial class DataContext
{
    /// <summary>
    /// Runs the action in a write transaction, which is committed when the action returns.
    /// </summary>
    internal void Write(Action<IExecutionContext> action) => Write<object>(executionContext =>
    {
        action(executionContext);
        return null;
    });

    /// <summary>
    /// Runs the action on the write connection, holding the write lock, outside any transaction: for statements that
    /// SQLite does not take inside one, such as PRAGMA foreign_keys.
    /// </summary>
    internal void WriteNoTransaction(Action<IExecutionContext> action)
    {
        lock (connection.WriteLock)
        {
            var executionContext = new ExecutionContext(null, ExecutionContextType.ReadWrite);
            try
            {
                action(executionContext);
            }
            finally
            {
                executionContext.Dispose();
            }
        }
    }
}

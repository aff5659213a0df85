using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Data.Functions;

namespace OfficeSuite.Organizer.Data;

/// <summary>
/// One database file and its connections: one that writes and one that reads. Writes run in a
/// transaction that holds the write lock; a transaction begun again on the thread that holds it is
/// nested in it. Reads on that thread go through the open transaction, so they see its changes.
/// </summary>
public class DataContext : IDataContext
{
    private readonly DataConnection connection;
    private readonly ILogger logger;
    private Transaction currentTransaction;
    // The read that the thread has open, which reads nested in it join
    private readonly ThreadLocal<ExecutionContext> currentRead = new ThreadLocal<ExecutionContext>();

    /// <summary>
    /// The application's main thread, which the connections tell apart from the others.
    /// </summary>
    public static int MainThreadId { get; set; } = Thread.CurrentThread.ManagedThreadId;

    public DataContext(IDataSource dataSource, DataConnectionOptions dataConnectionOptions, ILogger logger, IEnumerable<IDbFunction> functions)
    {
        FileName = dataSource.FileName;
        SchemaName = dataSource.SchemaName;
        this.logger = logger;
        connection = new DataConnection(dataSource, dataConnectionOptions, functions);
    }

    public string FileName { get; }

    public string SchemaName { get; }

    /// <summary>
    /// Raised when the outermost transaction has let the write lock go; the argument tells whether
    /// it was committed.
    /// </summary>
    public event EventHandler<bool> WriteLockReleased;

    public Transaction BeginTransaction()
    {
        object writeLock = connection.WriteLock;
        if (Monitor.IsEntered(writeLock) && currentTransaction != null)
        {
            currentTransaction.OpenNestedTransaction();
            return currentTransaction;
        }

        Monitor.Enter(writeLock);
        try
        {
            var transaction = new Transaction(connection.BeginTransaction(), writeLock);
            transaction.Notification += OnTransactionNotification;
            currentTransaction = transaction;
            return transaction;
        }
        catch
        {
            Monitor.Exit(writeLock);
            throw;
        }
    }

    private void OnTransactionNotification(object sender, TransactionNotificationEventArgs e)
    {
        if (e.TransactionNotificationEventType == TransactionNotificationEventType.Disposing)
        {
            currentTransaction = null;
        }
        else if (e.TransactionNotificationEventType == TransactionNotificationEventType.AfterReleaseWriteLock)
        {
            WriteLockReleased?.Invoke(this, e.Commited);
        }
    }

    /// <summary>
    /// Attaches the target's file under its schema name to every connection of this context, until
    /// the returned handle is disposed.
    /// </summary>
    public IDisposable Attach(IDataSource target)
    {
        connection.Attach(target);
        return new Detacher(() => connection.Detach(target));
    }

    internal void AddPreparedCommand(string name, string sql, int numParameters)
        => connection.AddPreparedCommand(name, sql, numParameters);

    internal DataCommand GetPreparedCommand(string name, IExecutionContext executionContext)
        => connection.GetPreparedCommand(name, executionContext);

    internal DataCommand CreateCommand(IExecutionContext executionContext, string sql, int numParameters = 0)
        => connection.CreateCommand(executionContext, sql, numParameters);

    protected DataCommand CreateCommand(IExecutionContext executionContext, string sql, DataFunctionOptions options)
        => connection.CreateCommand(executionContext, sql);

    /// <summary>
    /// Runs the action in a write transaction, which is committed when the action returns.
    /// </summary>
    internal TResult Write<TResult>(Func<IExecutionContext, TResult> action)
    {
        using Transaction transaction = BeginTransaction();
        var executionContext = new ExecutionContext(transaction.DbTransaction, ExecutionContextType.ReadWrite);
        TResult result = action(executionContext);
        executionContext.Dispose();
        transaction.Commit();
        return result;
    }

    internal void Write(Action<IExecutionContext> action) => Write<object>(executionContext =>
    {
        action(executionContext);
        return null;
    });

    /// <summary>
    /// Runs the action on the write connection outside any transaction (as statements that SQLite
    /// refuses inside one need), holding the write lock.
    /// </summary>
    internal void WriteNoTransaction(Action<IExecutionContext> action)
    {
        lock (connection.WriteLock)
        {
            var executionContext = new ExecutionContext(null, ExecutionContextType.ReadWrite);
            action(executionContext);
            executionContext.Dispose();
        }
    }

    internal TResult Read<TResult>(Func<IExecutionContext, TResult> action)
    {
        if (currentRead.Value != null)
        {
            return action(currentRead.Value);
        }

        Transaction transaction = currentTransaction;
        if (transaction != null && Monitor.IsEntered(connection.WriteLock))
        {
            var writeContext = new ExecutionContext(transaction.DbTransaction, ExecutionContextType.ReadWrite);
            TResult writeResult = action(writeContext);
            writeContext.Dispose();
            return writeResult;
        }

        lock (connection.CurrentReadLock)
        {
            using DbTransaction readTransaction = connection.BeginReadTransaction();
            var executionContext = new ExecutionContext(readTransaction, ExecutionContextType.Read);
            currentRead.Value = executionContext;
            TResult result;
            try
            {
                result = action(executionContext);
            }
            finally
            {
                currentRead.Value = null;
            }
            executionContext.Dispose();
            readTransaction.Commit();
            return result;
        }
    }

    public void Dispose()
    {
        connection.Dispose();
        currentRead.Dispose();
    }

    private sealed class Detacher(Action detach) : IDisposable
    {
        private Action detach = detach;

        public void Dispose()
        {
            Interlocked.Exchange(ref detach, null)?.Invoke();
        }
    }
}

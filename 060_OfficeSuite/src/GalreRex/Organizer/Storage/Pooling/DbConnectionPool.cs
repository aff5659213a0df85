/*
 * Pools SQLite connections per managed thread: each thread gets at most one read-only and one
 * writable connection, created on first request and reused afterwards. GetConnectionHandle marks
 * the connection taken and wraps it in a release handle whose disposal clears the flag via Add.
 * CloseAllConnections marks the pool disposed, waits under the shared lock until each taken
 * connection is released, closes them all, then clears the SQLite pools. Subclasses decide how
 * connections are opened and which storage files exist; every new connection gets the configured
 * custom SQL functions bound.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;

using GalreRex.Framework;
using GalreRex.Organizer.Data.Functions;
using GalreRex.Organizer.Storage.Interfaces;
using GalreRex.Storage;
using GalreRex.Storage.Interfaces;

namespace GalreRex.Organizer.Storage.Pooling
{

  public abstract class DbConnectionPool : IDbConnectionPool
  {

    protected readonly IDbConnectionProvider connectionProvider;

    protected readonly IStorageFileProvider storageFileProvider;

    protected readonly IDbChangeObserver dbChangeObserver;

    private readonly IEnumerable<IDbFunction> functions;

    private readonly ILogger logger;

    /// <summary>
    /// Per-thread slots; a slot stays null until that kind of connection is first requested on the
    /// thread.
    /// </summary>
    private class ThreadConnectionInfo
    {
      public SQLiteConnectionHandle WritableConnection { get; set; }

      public SQLiteConnectionHandle ReadonlyConnection { get; set; }

      /// <summary>
      /// Yields the read-only connection before the writable one and skips empty slots.
      /// </summary>
      public IEnumerable<SQLiteConnectionHandle> Connections
      {
        get
        {
          if (this.ReadonlyConnection != null)
            yield return this.ReadonlyConnection;
          if (this.WritableConnection != null)
            yield return this.WritableConnection;
        }
      }
    }

    /// <summary>
    /// Keyed by managed thread id; entries are only added, and the whole dictionary is dropped when
    /// the pool is closed.
    /// </summary>
    private Dictionary<int, ThreadConnectionInfo> threadConnectionInfos = new Dictionary<int, ThreadConnectionInfo>();

    private readonly object syncRoot = new object();

    private bool disposed;

    public DbConnectionPool(ILogger logger, IDbConnectionProvider connectionProvider, IStorageFileProvider storageFileProvider, IDbChangeObserver dbChangeObserver, IEnumerable<IDbFunction> functions)
    {
      this.connectionProvider = connectionProvider;
      this.storageFileProvider = storageFileProvider;
      this.logger = logger;
      this.dbChangeObserver = dbChangeObserver;
      this.functions = functions;
    }

    /// <summary>
    /// Called from ConnectionReleaseHandle.Dispose; PulseAll wakes CloseConnectionHandle, which
    /// waits on the same lock until Taken is false.
    /// </summary>
    internal void Add(SQLiteConnectionHandle connectionHandle)
    {
      lock (this.syncRoot)
      {
        connectionHandle.Taken = false;
        Monitor.PulseAll(this.syncRoot);
      }
    }

    protected abstract SQLiteConnection CreateNewConnection(DbConnectionParams dbParams, IDbChangeObserver dbChangeObserver);

    protected virtual void OnConnectionDisposing(SQLiteConnection connection)
    {
    }

    private void CheckDisposed()
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("DbConnectionPool is disconnected");
      }
    }

    /// <summary>
    /// The whole lookup runs under syncRoot, so after CloseAllConnections has set disposed any call
    /// throws ObjectDisposedException instead of creating a new connection.
    /// </summary>
    private SQLiteConnectionHandle Get(DbConnectionParams dbParams)
    {
      // Connections are tied to the calling thread, so a handle should be used and released on the
      // thread that requested it.
      int threadId = Thread.CurrentThread.ManagedThreadId;

      SQLiteConnectionHandle connectionHandle = null;
      ThreadConnectionInfo threadConnectionInfo = null;
      lock (this.syncRoot)
      {
        this.CheckDisposed();

        if (this.threadConnectionInfos.ContainsKey(threadId))
          threadConnectionInfo = this.threadConnectionInfos[threadId];
        else
        {
          threadConnectionInfo = new ThreadConnectionInfo();
          this.threadConnectionInfos.Add(threadId, threadConnectionInfo);
        }

        // ReadOnly picks the slot; for example a thread asking first for read-only and then for
        // writable access ends up holding two separate connections.
        if (dbParams.ReadOnly)
        {
          if (threadConnectionInfo.ReadonlyConnection == null)
          {
            threadConnectionInfo.ReadonlyConnection = new SQLiteConnectionHandle(CreateNewConnectionCore(dbParams, dbChangeObserver));
          }
          connectionHandle = threadConnectionInfo.ReadonlyConnection;
        }
        else
        {
          if (threadConnectionInfo.WritableConnection == null)
          {
            threadConnectionInfo.WritableConnection = new SQLiteConnectionHandle(CreateNewConnectionCore(dbParams, dbChangeObserver));
          }
          connectionHandle = threadConnectionInfo.WritableConnection;
        }

        // Set inside the lock so a concurrent close sees the connection as busy and waits for its
        // release.
        connectionHandle.Taken = true;
      }

      return connectionHandle;
    }

    public IConnectionReleaseHandle GetConnectionHandle(DbConnectionParams dbParams)
    {
      var connectionHandle = Get(dbParams);
      return new ConnectionReleaseHandle(connectionHandle, this, this.logger);
    }

    protected abstract string GetStorageDirectoryName();
    protected abstract IEnumerable<string> GetStorageFileNames();

    /// <summary>
    /// Every connection the pool creates, including the temporary one used when closing, passes
    /// through here so custom functions are always bound.
    /// </summary>
    private SQLiteConnection CreateNewConnectionCore(DbConnectionParams dbParams, IDbChangeObserver dbChangeObserver)
    {
      var connection = CreateNewConnection(dbParams, dbChangeObserver);

      BindFunctions(connection, this.functions);

      return connection;
    }

    /// <summary>
    /// Must be called with syncRoot held, because Monitor.Wait releases and re-acquires that lock
    /// while waiting for Add to pulse.
    /// </summary>
    private void CloseConnectionHandle(SQLiteConnectionHandle handle)
    {
      // NOTE: We need to lock here !!!
      // Otherwise we may close connection on which repository's thread bound temporary table
      if (handle.Taken)
      {
        while (handle.Taken)
        {
          Monitor.Wait(this.syncRoot);
        }
      }

      this.OnConnectionDisposing(handle.Connection);
      handle.Dispose();
    }

    /// <summary>
    /// Order matters: the extra connection is opened before disposed is set, because
    /// CreateNewConnectionCore does not check disposal and Get would throw afterwards.
    /// </summary>
    public void CloseAllConnections()
    {
      var masterHandle = new SQLiteConnectionHandle(CreateNewConnectionCore(new DbConnectionParams() { ReadOnly = false }, this.dbChangeObserver));

      Monitor.Enter(this.syncRoot);
      try
      {
        // Set first so any later Get fails fast rather than adding connections to a dictionary
        // being closed.
        this.disposed = true;

        foreach (var threadConnectionInfo in this.threadConnectionInfos.Values)
        {
          foreach (var handle in threadConnectionInfo.Connections)
          {
            CloseConnectionHandle(handle);
          }
        }
        // Dropping the dictionary leaves no cached connection reachable for reuse.
        this.threadConnectionInfos = null;

      }
      finally
      {
        Monitor.Exit(this.syncRoot);
      }

      lock (this.syncRoot)
      {
        // NOTE: here we used pseudo _mainConnection, this must prevent closing of _mainConnection or last pooled connection
        // because after SQLiteConnection.ClearAllPools()->SQLiteConnection.Close() called inside, connection is lost even the property is not null
        // Monitor guard will prevent us from closing connections of busy threads so no deadlock should occur

        CloseConnectionHandle(masterHandle);
      }

      // Runs after every handle is closed and outside the lock, so no pooled connection is still
      // in use when the provider's pools are cleared.
      SQLiteConnection.ClearAllPools();

      this.logger.Log(LogType.Debug, string.Format("{0}: closed all connections", GetType()));
    }

    /// <summary>
    /// Polls the storage directory every 10 ms until no file has a companion ".dat-shm" or
    /// ".dat-wal" file, e.g. storage file "x.dat" is reduced to "x" and checked as "x.dat-shm" and
    /// "x.dat-wal".
    /// </summary>
    public void WaitForTransactionFiles()
    {
      DirectoryInfo di = new DirectoryInfo(this.GetStorageDirectoryName());
      // The query is deferred, so file names are re-read from GetStorageFileNames on each poll.
      IEnumerable<string> fileNames = this.GetStorageFileNames().Select(x => Path.GetFileNameWithoutExtension(x));
      DateTime dtStart = DateTime.Now;
      using (new PerformanceMonitor(this.logger, string.Format("{0}: WaitForTransactionFiles to merge.", GetType())))
      {
        // WARN here we cannot synchronize such way :((
        {
          while (fileNames.Any(fName => di.GetFiles(fName + ".dat-shm").Length != 0 || di.GetFiles(fName + ".dat-wal").Length != 0))
          {
            Thread.Sleep(10);
            // The loop stops polling after 500 seconds even if the files remain; the log check
            // below fires whenever more than 5 seconds have passed since the start.
            if (dtStart.AddSeconds(500) < DateTime.Now)
            {
              break;
            }
          }
        }
        if (dtStart.AddSeconds(5) < DateTime.Now)
        {
          this.logger.Log(string.Format("{0}: WaitForTransactionFiles timed out", GetType()));
        }
      }
    }


    /// <summary>
    /// Registers each function under its own name, argument count and converted function type; the
    /// wrapper adapts the function object to the SQLite function interface.
    /// </summary>
    private void BindFunctions(SQLiteConnection connection, IEnumerable<IDbFunction> functions)
    {
      foreach (var func in functions)
      {
        var sqliteFunctionAttribute = new SQLiteFunctionAttribute() { Arguments = func.ArgumentsCount, FuncType = func.FunctionType.ToFunctionType(), Name = func.Name };
        var wrapper = new SQLiteFunctionWrapper(func);

        connection.BindFunction(sqliteFunctionAttribute, wrapper);
      }
    }

  }

}

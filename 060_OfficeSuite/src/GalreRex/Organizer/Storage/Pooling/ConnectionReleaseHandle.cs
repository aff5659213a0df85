/*
 * Lends one pooled SQLite connection to a caller; disposing it marks the connection free in its
 * pool without closing it.
 */
using System.Data;

using GalreRex.Framework;
using GalreRex.Storage.Interfaces;

namespace GalreRex.Organizer.Storage.Pooling
{

  internal class ConnectionReleaseHandle : IConnectionReleaseHandle
  {

    private readonly SQLiteConnectionHandle connectionHandle;

    private readonly DbConnectionPool connectionPool;

    private readonly ILogger logger;

    /// <summary>
    /// For debugging only
    /// </summary>
    private string stackTrace = string.Empty;

    public ConnectionReleaseHandle(SQLiteConnectionHandle connectionHandle, DbConnectionPool connectionPool, ILogger logger)
    {
      this.connectionHandle = connectionHandle;
      this.connectionPool = connectionPool;
      // The connection is captured once at construction and stays the same for this handle's
      // lifetime.
      this.Connection = connectionHandle.Connection;
      this.logger = logger;
    }

    public IDbConnection Connection { get; private set; }

    /// <summary>
    /// Add clears the handle's Taken flag and wakes any thread waiting in the pool's close path;
    /// the connection stays open and cached for its thread.
    /// </summary>
    public void Dispose()
    {
      this.connectionPool.Add(this.connectionHandle);
    }

  }

}

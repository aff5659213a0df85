/*
 * Wraps a pooled SQLite connection with a Taken flag that the pool sets while it is lent out, and
 * closes and disposes the connection on Dispose.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace GalreRex.Organizer.Storage.Pooling
{
  internal class SQLiteConnectionHandle : IDisposable
  {
    public SQLiteConnectionHandle(SQLiteConnection connection)
    {
      this.Connection = connection;
    }

    public SQLiteConnection Connection { get; }

    /// <summary>
    /// Read and written by the pool only under its lock; true means a caller holds the connection.
    /// </summary>
    public bool Taken { get; set; }

    public void Dispose()
    {
      try
      {
        // Only an open connection is closed before disposal; an ObjectDisposedException from
        // either step is swallowed, so disposing an already disposed connection does not throw.
        if (this.Connection.State == ConnectionState.Open)
        {
          this.Connection.Close();
        }
        this.Connection.Dispose();
      }
      catch (System.ObjectDisposedException)
      { }
    }
  }
}

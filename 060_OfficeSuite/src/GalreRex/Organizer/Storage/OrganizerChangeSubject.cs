/*
 * Listens to SQLite connection Update and Commit events and turns updates of the SubfoldersCache
 * table into a SubfoldersCountChanged event carrying the changed row id. One instance can be
 * attached to many connections; the event's subscriber list is guarded by syncRoot. Subclasses can
 * override the update handler or the commit hook to react to more changes.
 */
using System;
using System.Data.SQLite;

using OfficeSuite.Framework;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Organizer.Storage
{

  public class OrganizerChangeSubject : IDbChangeObserver, IDbChangeObservable
  {

    protected readonly ILogger logger;

    protected readonly object syncRoot = new object();

    private EventHandler<long> subfoldersCountChanged;

    public OrganizerChangeSubject(ILogger logger)
    {
      this.logger = logger;
    }

    /// <summary>
    /// Adding and removing handlers under syncRoot keeps concurrent subscribe and unsubscribe calls
    /// from losing each other's changes to the delegate field.
    /// </summary>
    public event EventHandler<long> SubfoldersCountChanged
    {
      add
      {
        lock (syncRoot)
        {
          this.subfoldersCountChanged += value;
        }
      }
      remove
      {
        lock (syncRoot)
        {
          this.subfoldersCountChanged -= value;
        }
      }
    }

    /// <summary>
    /// Removing before adding makes repeated AttachTo calls on the same connection leave exactly
    /// one subscription per event.
    /// </summary>
    public void AttachTo(SQLiteConnection connection)
    {
      connection.Update -= Connection_Update;
      connection.Update += Connection_Update;

      connection.Commit -= Connection_Commit;
      connection.Commit += Connection_Commit;
    }

    private void Connection_Commit(object sender, CommitEventArgs e)
    {
      this.OnCommit(e);
    }

    /// <summary>
    /// Default commit hook does nothing; subclasses override it to act on commits.
    /// </summary>
    protected virtual void OnCommit(CommitEventArgs e)
    {
    }

    public void DetachFrom(SQLiteConnection connection)
    {
      connection.Update -= Connection_Update;
      connection.Commit -= Connection_Commit;
    }

    /// <summary>
    /// The delegate is read under syncRoot and invoked after the lock is released, so handlers run
    /// without holding it; a null delegate (no subscribers) raises nothing.
    /// </summary>
    protected void ThreadSafeInvoke<T>(EventHandler<T> eventHandler, T eventArgs)
    {
      EventHandler<T> handler = null;

      lock (this.syncRoot)
      {
        handler = eventHandler;
      }

      handler?.Invoke(this, eventArgs);
    }

    /// <summary>
    /// Every other table's updates are ignored here; the row id of the SubfoldersCache row is the
    /// event argument.
    /// </summary>
    protected virtual void Connection_Update(Object sender, UpdateEventArgs e)
    {
      if (e.Table == "SubfoldersCache")
      {
        // NOTE: called from repository thread right after transaction is committed you cannot change database here after transaction end or commit
        ThreadSafeInvoke(subfoldersCountChanged, e.RowId);
      }
    }

  }

}

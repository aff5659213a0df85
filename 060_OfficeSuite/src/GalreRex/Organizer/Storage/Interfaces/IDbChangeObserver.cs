/*
 * Subscribes to and unsubscribes from a SQLite connection's change events.
 */
using System.Data.SQLite;

namespace OfficeSuite.Organizer.Storage.Interfaces
{

  public interface IDbChangeObserver
  {
    void AttachTo(SQLiteConnection connection);

    void DetachFrom(SQLiteConnection connection);
  }

}

/*
 * Owns one FileConnection and hands out DataCommands bound to it, plus DataAccessors that each
 * hold that connection's exclusive lock for an access type and a transaction on it.
 */
namespace QuareFen.LocalStorage;

using System;

using QuareFen.LocalStorage.SQLite;

class DataStorage : IDisposable {
  readonly FileConnection fileConnection;

  bool disposedValue;

  internal DataStorage(FileConnection fileConnection) {
    this.fileConnection = fileConnection;
  }

  public DataStorage(string fileName) {
    this.fileConnection = new FileConnection(new DataSource(fileName), true);
  }

  internal DataAccessor Open(AccessType accessType) {
    // Starts as a default handle so the catch block can dispose it even if acquiring throws; on
    // failure the transaction is disposed before the lock.
    var lockHandle = new LockHandle();
    Transaction transaction = null;
    try {
      lockHandle = fileConnection.AcquireExclusiveLock(accessType);
      transaction = fileConnection.BeginTransaction(accessType);
      return new DataAccessor(accessType, transaction, lockHandle);
    }
    catch {
      transaction?.Dispose();
      lockHandle.Dispose();
      throw;
    }
  }

  internal DataCommand CreateCommand(string sql, int parametersCount, bool prepared) {
    return new DataCommand(sql, fileConnection, parametersCount, prepared);
  }

  protected virtual void Dispose(bool disposing) {
    if (!disposedValue) {
      if (disposing) {
        fileConnection.Dispose();
      }
      disposedValue = true;
    }
  }

  public void Dispose() {
    Dispose(disposing: true);
  }
}

namespace QuareFen.LocalStorage;

using System;
using System.Data.Common;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using System.Data.SQLite;

using QuareFen.LocalStorage.SQLite;

/// <summary>
/// One or two connections to a file: read-only access uses its own connection when requested,
/// otherwise it shares the read-write one. Opening and schema migration run in the background, and
/// every access first waits for them to finish.
/// </summary>
sealed class FileConnection : IDisposable {
  readonly bool useSeparateConnectionForReadOnlyAccess;
  volatile bool isDisposed;

  public DataSource DataSource { get; }

  readonly SQLiteDataConnection[] sqliteWriteConnections = new SQLiteDataConnection[2];
  ManualResetEventSlim initializationCompletedEvent = new ManualResetEventSlim();
  object initializationLock = new object();

  public FileConnection(DataSource dataSource, bool useSeparateConnectionForReadOnlyAccess) {
    sqliteWriteConnections[(int)AccessType.ReadWrite] = CreateConnection(dataSource, AccessType.ReadWrite);
    sqliteWriteConnections[(int)AccessType.ReadOnly] = useSeparateConnectionForReadOnlyAccess ?
      CreateConnection(dataSource, AccessType.ReadOnly) : sqliteWriteConnections[(int)AccessType.ReadWrite];
    DataSource = dataSource;
    this.useSeparateConnectionForReadOnlyAccess = useSeparateConnectionForReadOnlyAccess;
    // Runs in the background. Callers block in EnsureInitializationIsCompleted until the event is
    // set.
    Task.Run(OpenConnections);
  }
  static SQLiteDataConnection CreateConnection(DataSource dataSource, AccessType accessType) {
    return new SQLiteDataConnection(dataSource, accessType);
  }

  internal void OpenConnections() {
    if (!initializationCompletedEvent.IsSet) {
      lock (initializationLock) {
        if (!initializationCompletedEvent.IsSet) {
          try {
            var sqliteWriteConnection = sqliteWriteConnections[(int)AccessType.ReadWrite];

            OpenConnectionWithRetry(sqliteWriteConnection);

            using (sqliteWriteConnection.AcquireLock()) {
              var userVersion = GetUserVersion(sqliteWriteConnection);
              // A cheap first check avoids taking the named mutex when the schema is already
              // current.
              if (SchemaMigration.CurrentShemaVersion > userVersion) {
                // A named mutex keyed on the file name serialises migration across processes that
                // open a file with the same name.
                using (var mutex = new Mutex(false, @"Local\schema-migration" + Path.GetFileName(DataSource.FileName))) {
                  try {
                    try {
                      mutex.WaitOne();
                    } catch (AbandonedMutexException) {
                      // We don't care about mutex being abandoned
                    }

                    // The version is read again under the mutex because another process may have
                    // migrated the file meanwhile.
                    userVersion = GetUserVersion(sqliteWriteConnection);
                    if (SchemaMigration.CurrentShemaVersion > userVersion) {
                      var migrations = SchemaMigration.GetMigrationForMigrationToLatestVersion(userVersion);
                      foreach (var migration in migrations) {
                        ExecuteMigrationScript(sqliteWriteConnection, migration.SqlScript);
                      }
                    }
                  } finally {
                    mutex.ReleaseMutex();
                  }
                }
              }
            }
            if (useSeparateConnectionForReadOnlyAccess) {
              OpenConnectionWithRetry(sqliteWriteConnections[(int)AccessType.ReadOnly]);
            }
          }
          catch (ObjectDisposedException) {
            // Can happen when the connection is disposed before waiting method completes
          }
          finally {
            // The event is set even when opening fails, so waiters do not hang; their later calls
            // then fail on their own.
            initializationCompletedEvent.Set();
          }
        }
      }
    }
  }

  private static long GetUserVersion(SQLiteDataConnection sqliteConnection) {
    using var userVersionCommand = sqliteConnection.CreateCommand(@"PRAGMA user_version;", 0, false);
    return (int)(long)userVersionCommand.ExecuteScalar();
  }

  private static void ExecuteMigrationScript(SQLiteDataConnection sqliteConnection, string migrationScript) {
    using var migrationCommand = sqliteConnection.CreateCommand(migrationScript, 0, false);
    migrationCommand.ExecuteNonQuery();
  }

  /// <summary>
  /// Makes up to 5 attempts 100 ms apart, about 0.4 s of waiting in all, and rethrows the last
  /// SQLiteException.
  /// </summary>
  static void OpenConnectionWithRetry(SQLiteDataConnection connection) {
    const int retryCount = 5;

    for (var i = 0; i < retryCount; i++) {
      try {
        connection.Open();
      } catch (SQLiteException) {
        if (i == retryCount - 1) {
          throw;
        }

        Thread.Sleep(100);
        continue;
      }
      break;
    }
  }

  internal LockHandle AcquireExclusiveLock(AccessType accessType) {
    CheckDisposed();
    EnsureInitializationIsCompleted();
    var dataConnection = GetDataConnection(accessType);
    return dataConnection.AcquireLock();
  }

  internal bool IsExclusiveLockHeld(AccessType accessType) {
    return sqliteWriteConnections[(int)accessType].IsExclusiveLockHeld();
  }

  internal SQLiteDataCommand CreateCommand(AccessType accessType, string sql, int numParameters, bool prepared) {
    CheckDisposed();
    EnsureInitializationIsCompleted();
    return GetDataConnection(accessType).CreateCommand(sql, numParameters, prepared);
  }

  internal Transaction BeginTransaction(AccessType accessType) {
    CheckDisposed();
    EnsureInitializationIsCompleted();
    return GetDataConnection(accessType).BeginTransaction();
  }

  SQLiteDataConnection GetDataConnection(AccessType accessType) {
    return sqliteWriteConnections[(int)accessType];
  }

  void CheckDisposed() {
    ObjectDisposedException.ThrowIf(isDisposed, this);
  }

  void EnsureInitializationIsCompleted() {
    if (!initializationCompletedEvent.IsSet) {
      initializationCompletedEvent.Wait();
    }
  }

  void MergeAllTransactionsToOriginalDatabase() {
    var writeConnection = GetDataConnection(AccessType.ReadWrite);
    if (writeConnection.IsOpened) {
      using var walCheckpointTransactionCommand = writeConnection.CreateCommand(@"PRAGMA wal_checkpoint(FULL);", 0, false);
      walCheckpointTransactionCommand.ExecuteNonQuery();
    }
  }

  //Timing of disposing read-only connection and read-write connection is crucial if read-only connection is non null
  //because on C disposal read-write connection will wait for read-only connection to close so read-only must be 
  //disposed first and only after that read-write connection can be disposed.
  void DisposeReadOnlyConnection() {
    if (sqliteWriteConnections[(int)AccessType.ReadOnly] != sqliteWriteConnections[(int)AccessType.ReadWrite]) {
      sqliteWriteConnections[(int)AccessType.ReadOnly].Dispose();
    }
  }

  void DisposeReadWriteConnection() {
    GetDataConnection(AccessType.ReadWrite).Dispose();
  }

  public void Dispose() {
    if (isDisposed) {
      return;
    }

    //using exclusive lock isn't strictly necessary for this situation since there are no procedures that require changing the
    //state of FileConnection object in exclusive locked blocks so it's not possible for race condition to occur when using
    //exclusive file connection lock which would indicate that exclusive locks should be avoided because they have
    //negative performance impact.
    using (AcquireExclusiveLock(AccessType.ReadWrite)) {
      DisposeReadOnlyConnection();
      // A full checkpoint merges write-ahead-log contents into the main file before the read-write
      // connection closes.
      MergeAllTransactionsToOriginalDatabase();
      DisposeReadWriteConnection();
      isDisposed = true;
    }

    //at this point initializationCompletedEvent should be set already so the cost of disposing it should be negligible
    initializationCompletedEvent.Dispose();
  }
}

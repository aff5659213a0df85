/*
 * Wraps one SQL text and lazily creates one SQLiteDataCommand per access type on the shared
 * FileConnection, then reuses it for later calls. Each execute binds the caller's DataAccessor
 * transaction and the parameters and runs the command. It then detaches the transaction and nulls
 * the parameters, so the cached command keeps no call state. For readers, that cleanup waits until
 * the returned reader is disposed. Dispose marks the object disposed and disposes each created
 * command under the connection's exclusive lock for its access type.
 */
namespace QuareFen.LocalStorage;

using System;
using System.Linq;

using QuareFen.LocalStorage.SQLite;

sealed class DataCommand : IDisposable {
  readonly string sql;
  readonly FileConnection dataConnection;
  readonly bool prepared;

  bool isDisposed;

  public int ParametersCount { get; }

  /// <summary>
  /// Indexed by AccessType cast to int and filled on first use by GetCommand.
  /// </summary>
  readonly SQLiteDataCommand[] commands = new SQLiteDataCommand[2];
  readonly object syncRoot = new object();

  internal DataCommand(string sql, FileConnection dataConnection, int parametersCount, bool prepared) {
    this.sql = sql;
    this.dataConnection = dataConnection;
    ParametersCount = parametersCount;
    this.prepared = prepared;
  }
  /// <summary>
  /// Binds parameters by position; only the one at dynamicTypeParameterIndex has its type reset
  /// first, and -1 matches none. A null array binds nothing.
  /// </summary>
  static void SetCommandParameters(SQLiteDataCommand command, object[] parameters, int dynamicTypeParameterIndex) {
    if (parameters != null) {
      for (var i = 0; i < parameters.Length; ++i) {
        if (i == dynamicTypeParameterIndex) {
          command.ResetParameterType(i);
        }
        command.SetParameter(i, parameters[i]);
      }
    }
  }

  static void ClearCommandParameters(SQLiteDataCommand command, object[] parameters) {
    if (parameters != null) {
      for (var i = 0; i < parameters.Length; ++i) {
        command.SetParameter(i, null);
      }
    }
  }

  public IDbDataReader ExecuteReader(DataAccessor fileHandle, object[] parameters, int dynamicTypeParameterIndex) {
    var command = GetCommand(fileHandle.AccessType);
    command.SetTransaction(fileHandle.Transaction);
    SetCommandParameters(command, parameters, dynamicTypeParameterIndex);
    // The transaction and parameters stay attached while the reader is open; the wrapper runs the
    // cleanup in its Dispose, so the caller must dispose the reader.
    return new DataReaderWithDisposeAction(command.ExecuteReader(), () => {
      command.SetTransaction(null);
      ClearCommandParameters(command, parameters);
    });
  }

  public object ExecuteScalar(DataAccessor dataAccessor, object[] parameters, int dynamicTypeParameterIndex) {
    var command = GetCommand(dataAccessor.AccessType);
    command.SetTransaction(dataAccessor.Transaction);
    object result = 0;
    try {
      SetCommandParameters(command, parameters, dynamicTypeParameterIndex);
      result = command.ExecuteScalar();
    }
    finally {
      command.SetTransaction(null);
      ClearCommandParameters(command, parameters);
    }
    return result;
  }

  public int ExecuteNonQuery(DataAccessor fileHandle, object[] parameters, int dynamicTypeParameterIndex) {
    var command = GetCommand(fileHandle.AccessType);
    command.SetTransaction(fileHandle.Transaction);
    var affectedRowsCount = 0;
    try {
      SetCommandParameters(command, parameters, dynamicTypeParameterIndex);
      affectedRowsCount = command.ExecuteNonQuery();
    } finally {
      command.SetTransaction(null);
      ClearCommandParameters(command, parameters);
    }
    return affectedRowsCount;
  }

  SQLiteDataCommand GetCommand(AccessType accessType) {
    var accessTypeIndex = (int)accessType;
    lock (syncRoot) {
      CheckDisposed();
      // Created under syncRoot so threads asking for one access type share a command;
      // CheckDisposed inside the lock stops creation once Dispose has set the flag.
      if (commands[accessTypeIndex] == null) {
        var newCommand = dataConnection.CreateCommand(accessType, sql, ParametersCount, prepared);
        commands[accessTypeIndex] = newCommand;
      }
    }
    return commands[accessTypeIndex];
  }

  void CheckDisposed() {
    ObjectDisposedException.ThrowIf(isDisposed, this);
  }

  public void Dispose() {
    SQLiteDataCommand[] commandsToClose;
    lock (syncRoot) {
      // Snapshot taken under the lock; each command is then disposed outside it while holding the
      // connection's exclusive lock for that access type.
      commandsToClose = commands.ToArray();
      isDisposed = true;
    }
    for (var accessTypeIndex=0; accessTypeIndex<commandsToClose.Length; accessTypeIndex++) {
      var command = commandsToClose[accessTypeIndex];
      if (command != null) {
        using var exclusiveLockHandle = dataConnection.AcquireExclusiveLock((AccessType)accessTypeIndex);
        command.Dispose();
      }
    }
  }
}

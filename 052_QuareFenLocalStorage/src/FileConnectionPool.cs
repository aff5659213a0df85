/*
 * Process-wide registry that shares one FileConnection per file name, created on first request
 * with a separate read-only connection. DisposeInstance disposes them all and marks the pool
 * disposed, so later GetConnection calls throw ObjectDisposedException.
 */
namespace QuareFen.LocalStorage;
using System;
using System.Collections.Generic;

public sealed class FileConnectionPool {
  bool isDisposed;

  static FileConnectionPool() {
    Instance = new FileConnectionPool();
  }

  Dictionary<string, FileConnection> connectionPool = new Dictionary<string, FileConnection>();

  FileConnectionPool() {
  }

  public static FileConnectionPool Instance { get; }

  internal FileConnection GetConnection(string fileName) {
    lock (connectionPool) {
      CheckDisposed();
      FileConnection existingFileConnection = null;
      // Keys compare as exact strings, so two spellings of one path get separate connections.
      if (!connectionPool.TryGetValue(fileName, out existingFileConnection)) {
        existingFileConnection = new FileConnection(new DataSource(fileName), true);
        connectionPool.Add(fileName, existingFileConnection);
      }
      return existingFileConnection;
    }
  }

  public static void DisposeInstance() {
    lock (Instance.connectionPool) {
      foreach (var existingFileConnection in Instance.connectionPool.Values) {
        existingFileConnection.Dispose();
      }
      Instance.connectionPool.Clear();
      Instance.isDisposed = true;
    }
  }

  public void CheckDisposed() {
    ObjectDisposedException.ThrowIf(isDisposed, this);
  }
}

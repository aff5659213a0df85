/*
 * Base for typed readers and writers. The constructor opens a DataAccessor, so from creation until
 * Dispose the instance holds the storage lock and a transaction for its access type. Commands are
 * fetched from the provider by DataCommandType and run inside that transaction.
 */
namespace QuareFen.LocalStorage;

using System;
using System.Diagnostics;

abstract class DataStorageOperations : IDisposable {
  protected DataStorageOperations(DataStorage dataStorage, AccessType accessType, IPreparedDataCommandProvider valueDataCommandProvider) {
    DataAccessor = dataStorage.Open(accessType);
    DataCommandProvider = valueDataCommandProvider;
  }

  protected DataAccessor DataAccessor { get; }

  protected IPreparedDataCommandProvider DataCommandProvider { get; }

  bool disposedValue;

  public void CommitChanges() {
    DataAccessor.CommitChanges();
    // The hook runs only after a commit that did not throw.
    OnCommitChanges();
  }

  public void RollbackChanges() {
    DataAccessor.RollbackChanges();
  }

  protected virtual void OnCommitChanges() { }

  /// <summary>
  /// Reads column 0 of the first row, with value 0 for no rows or NULL. NULL counts as a result
  /// only if isDbNullSupported is true, so it gives (true, 0) or (false, 0).
  /// </summary>
  protected static bool TryReadSingleInt64(DataAccessor fileHandle, IDbDataReader dataReader, bool isDbNullSupported, out long value) {
    var hasResult = dataReader.HasRows;
    value = 0;
    if (hasResult) {
      dataReader.Read();
      if (!dataReader.IsDBNull(0)) {
        value = dataReader.GetInt64(0);
      }
      else if (!isDbNullSupported) {
        hasResult = false;
      }
    }
    return hasResult;
  }

  [Conditional("DEBUG")]
  protected static void VerifyFieldsCount(IDbDataReader dataReader, int expectedFieldsCount) { }

  /// <summary>
  /// Conditional, so calls are removed from non-DEBUG builds and this Read never runs there.
  /// </summary>
  [Conditional("DEBUG")]
  protected static void VerifyNoMoreRowsLeftForRead(IDbDataReader dataReader) {
    dataReader.Read();
  }

  /// <summary>
  /// dynamicTypeParameterIndex -1 leaves every parameter's type as it is.
  /// </summary>
  protected IDbDataReader ExecuteReader(DataCommandType dataCommandType, object[] parameters, int dynamicTypeParameterIndex = -1) {
    var dataCommand = DataCommandProvider.GetDataCommand(dataCommandType);
    var reader = dataCommand.ExecuteReader(DataAccessor, parameters, dynamicTypeParameterIndex);
    return reader;
  }

  protected void ExecuteNonQuery(DataCommandType dataCommandType, object[] parameters, int dynamicTypeParameterIndex=-1) {
    var dataCommand = DataCommandProvider.GetDataCommand(dataCommandType);
    dataCommand.ExecuteNonQuery(DataAccessor, parameters, dynamicTypeParameterIndex);
  }

  /// <summary>
  /// A null scalar gives false and default(T); DBNull is turned into null before the cast to T.
  /// </summary>
  protected bool TryReadScalarValue<T>(DataCommandType dataCommandType, object[] parameters, out T value, int dynamicTypeParameterIndex=-1) {
    var isAvailable = false;
    value = default;
    var dataCommand = DataCommandProvider.GetDataCommand(dataCommandType);
    var result = dataCommand.ExecuteScalar(DataAccessor, parameters, dynamicTypeParameterIndex);
    if (result != null) {
      value = (T)EnsureNoDbNull(result);
      isAvailable = true;
    }
    return isAvailable;
  }
  protected static object EnsureNoDbNull(object value) {
    if (value == DBNull.Value) {
      return null;
    }
    return value;
  }

  protected virtual void Dispose(bool disposing) {
    if (!disposedValue) {
      if (disposing) {
        DataAccessor.Dispose();
      }

      disposedValue = true;
    }
  }

  public void Dispose() {
    Dispose(disposing: true);
    GC.SuppressFinalize(this);
  }
}

/*
 * Adapts a DbDataReader to IDbDataReader by forwarding each member unchanged. Its one addition is
 * that Dispose runs a caller-supplied action after disposing the inner reader.
 * DataCommand.ExecuteReader uses this to detach the transaction and clear parameters from its
 * cached command only once the caller has finished reading.
 */
namespace QuareFen.LocalStorage;

using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;

class DataReaderWithDisposeAction(DbDataReader dbDataReader, Action disposeAction) : IDbDataReader {
  /// <summary>
  /// Indexers and getters pass the ordinal or name straight through, so out-of-range or wrong-type
  /// access throws whatever the inner reader throws.
  /// </summary>
  public object this[int i] => dbDataReader[i];

  public object this[string name] => dbDataReader[name];

  public int Depth => dbDataReader.Depth;

  public bool IsClosed => dbDataReader.IsClosed;

  public int RecordsAffected => dbDataReader.RecordsAffected;

  public int FieldCount => dbDataReader.FieldCount;

  public bool HasRows => dbDataReader.HasRows;

  /// <summary>
  /// Only closes the inner reader; the dispose action runs in Dispose, not here.
  /// </summary>
  public void Close() {
    dbDataReader.Close();
  }

  /// <summary>
  /// The inner reader is finished before the action touches the command; if the inner Dispose
  /// throws, the action does not run.
  /// </summary>
  public void Dispose() {
    dbDataReader.Dispose();
    disposeAction();
  }

  public bool GetBoolean(int i) {
    return dbDataReader.GetBoolean(i);
  }

  public byte GetByte(int i) {
    return dbDataReader.GetByte(i);
  }

  public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length) {
    return dbDataReader.GetBytes(i, fieldOffset, buffer, bufferOffset, length);
  }

  public char GetChar(int i) {
    return dbDataReader.GetChar(i);
  }

  public long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length) {
    return dbDataReader.GetChars(i, fieldOffset, buffer, bufferOffset, length);
  }

  public IDataReader GetData(int i) {
    return dbDataReader.GetData(i);
  }

  public string GetDataTypeName(int i) {
    return dbDataReader.GetDataTypeName(i);
  }

  public DateTime GetDateTime(int i) {
    return dbDataReader.GetDateTime(i);
  }

  public decimal GetDecimal(int i) {
    return dbDataReader.GetDecimal(i);
  }

  public double GetDouble(int i) {
    return dbDataReader.GetDouble(i);
  }

  [return: DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.PublicProperties)]
  public Type GetFieldType(int i) {
    return dbDataReader.GetFieldType(i);
  }

  public float GetFloat(int i) {
    return dbDataReader.GetFloat(i);
  }

  public Guid GetGuid(int i) {
    return dbDataReader.GetGuid(i);
  }

  public short GetInt16(int i) {
    return dbDataReader.GetInt16(i);
  }

  public int GetInt32(int i) {
    return dbDataReader.GetInt32(i);
  }

  public long GetInt64(int i) {
    return dbDataReader.GetInt64(i);
  }

  public string GetName(int i) {
    return dbDataReader.GetName(i);
  }

  public int GetOrdinal(string name) {
    return dbDataReader.GetOrdinal(name);
  }

  public DataTable GetSchemaTable() {
    return dbDataReader.GetSchemaTable();
  }

  public string GetString(int i) {
    return dbDataReader.GetString(i);
  }

  public object GetValue(int i) {
    return dbDataReader.GetValue(i);
  }

  public int GetValues(object[] values) {
    return dbDataReader.GetValues(values);
  }

  public bool IsDBNull(int i) {
    return dbDataReader.IsDBNull(i);
  }

  public bool NextResult() {
    return dbDataReader.NextResult();
  }

  /// <summary>
  /// Advances the inner reader directly; the wrapper keeps no row state of its own.
  /// </summary>
  public bool Read() {
    return dbDataReader.Read();
  }
}

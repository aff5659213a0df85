/*
 * Presents an SQLiteDataReader through IDataReader by forwarding each member unchanged to the
 * wrapped reader. The one addition is in Dispose, which also resets the DataCommand that produced
 * the reader. ExecutionContext.ExecuteReader creates this wrapper when no column index mappings
 * are given, so callers get the reset simply by disposing the reader, for example at the end of a
 * using block.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace OfficeSuite.Organizer.Data;

/// <summary>
/// Wraps an SQLiteDataReader so we get a Reset() on Dispose(), like in the Xamarin app.
/// </summary>
class SQLiteDataReaderWrapper : IDataReader
{
    /// <summary>
    /// The reader being forwarded to; the wrapper itself holds no other state besides the command.
    /// </summary>
    private readonly SQLiteDataReader dataReader;
    /// <summary>
    /// The command that produced the reader; it is kept only so that Dispose can reset it.
    /// </summary>
    private readonly DataCommand      dataCommand;

    public SQLiteDataReaderWrapper(SQLiteDataReader dataReader, DataCommand dataCommand)
    {
        this.dataReader = dataReader;
        this.dataCommand = dataCommand;
    }

    public object this[int i] => this.dataReader[i];

    public object this[string name] => this.dataReader[name];

    public int Depth => this.dataReader.Depth;

    public bool IsClosed => this.dataReader.IsClosed;

    public int RecordsAffected => this.dataReader.RecordsAffected;

    /// <summary>
    /// Closing forwards only to the inner reader and does not reset the command; only Dispose does
    /// both, so code that merely closes the reader leaves the command unreset.
    /// </summary>
    public void Close()
    {
        this.dataReader.Close();
    }

    //delegations:

    public int FieldCount => this.dataReader.FieldCount;

    /// <summary>
    /// The reader is disposed first and the command is reset afterwards, so the reset happens only
    /// once no open reader is still using the command.
    /// </summary>
    public void Dispose()
    {
        this.dataReader.Dispose();
        this.dataCommand.Reset();
    }

    public bool GetBoolean(int i)
    {
        return this.dataReader.GetBoolean(i);
    }

    public byte GetByte(int i)
    {
        return this.dataReader.GetByte(i);
    }

    public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
        return this.dataReader.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
    }

    public char GetChar(int i)
    {
        return this.dataReader.GetChar(i);
    }

    public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
        return this.dataReader.GetChars(i, fieldoffset, buffer, bufferoffset, length);
    }

    /// <summary>
    /// The nested reader comes straight from the inner reader without a wrapper, so disposing it
    /// does not reset any command.
    /// </summary>
    public IDataReader GetData(int i)
    {
        return this.dataReader.GetData(i);
    }

    public string GetDataTypeName(int i)
    {
        return this.dataReader.GetDataTypeName(i);
    }

    public DateTime GetDateTime(int i)
    {
        return this.dataReader.GetDateTime(i);
    }

    public decimal GetDecimal(int i)
    {
        return this.dataReader.GetDecimal(i);
    }

    public double GetDouble(int i)
    {
        return this.dataReader.GetDouble(i);
    }

    public Type GetFieldType(int i)
    {
        return this.dataReader.GetFieldType(i);
    }

    public float GetFloat(int i)
    {
        return this.dataReader.GetFloat(i);
    }

    public Guid GetGuid(int i)
    {
        return this.dataReader.GetGuid(i);
    }

    public short GetInt16(int i)
    {
        return this.dataReader.GetInt16(i);
    }

    public int GetInt32(int i)
    {
        return this.dataReader.GetInt32(i);
    }

    public long GetInt64(int i)
    {
        return this.dataReader.GetInt64(i);
    }

    public string GetName(int i)
    {
        return this.dataReader.GetName(i);
    }

    public int GetOrdinal(string name)
    {
        return this.dataReader.GetOrdinal(name);
    }

    public DataTable GetSchemaTable()
    {
        return this.dataReader.GetSchemaTable();
    }

    public string GetString(int i)
    {
        return this.dataReader.GetString(i);
    }

    public object GetValue(int i)
    {
        return this.dataReader.GetValue(i);
    }

    public int GetValues(object[] values)
    {
        return this.dataReader.GetValues(values);
    }

    public bool IsDBNull(int i)
    {
        return this.dataReader.IsDBNull(i);
    }

    public bool NextResult()
    {
        return this.dataReader.NextResult();
    }

    public bool Read()
    {
        return this.dataReader.Read();
    }

    /// <summary>
    /// This is not an IDataReader member, so callers can reach it only through this concrete type,
    /// not through the IDataReader that ExecuteReader returns.
    /// </summary>
    public string GetDatabaseName(int i)
    {
        return this.dataReader.GetDatabaseName(i);
    }
}

/*
 * Wraps a data reader and translates each column index the caller asks for into a column of the
 * wrapped reader, using a flat list of index pairs. When an index has no mapping, the typed
 * getters return a default (false, 0, '\0', default DateTime or null) and IsDBNull returns true,
 * so an unmapped column reads as empty instead of failing. Read, NextResult, Close, Depth,
 * FieldCount and the schema table are passed straight through to the wrapped reader. Access by
 * name, GetValues, GetGuid, GetData and the type-name queries throw NotSupportedException. Dispose
 * disposes the wrapped reader and then resets the DataCommand given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace OfficeSuite.Organizer.Data;

/// <summary>
/// Wraps IDataReader with capabilities to remap and reorder IDataReader columns into a new IDataReader.
/// </summary>
internal class IndexMapDataReader<TDataReader> : IDataReader where TDataReader : IDataReader
{
    private readonly TDataReader dataReader;

    /// <summary>
    /// Alternating pairs: each even position holds a caller index, and the next position holds the
    /// wrapped reader's column. For example, [0, 3, 1, 5] maps index 0 to column 3 and index 1 to
    /// column 5. The list must hold an even number of entries.
    /// </summary>
    private readonly IReadOnlyList<int> indexMapping;

    /// <summary>
    /// Only Dispose uses it, to call Reset.
    /// </summary>
    private readonly DataCommand dataCommand;

    /// <summary>
    /// The mapping list is stored by reference, not copied, so later changes to it change the
    /// lookups.
    /// </summary>
    public IndexMapDataReader(TDataReader dataReader, IReadOnlyList<int> indexMapping, DataCommand dataCommand)
    {
        this.dataReader = dataReader;
        this.indexMapping = indexMapping;
        this.dataCommand = dataCommand;
    }

    /// <inheritdoc />
    public object this[int i] => throw new NotSupportedException();

    /// <summary>
    /// A linear scan over the pairs, stepping by two, so each typed read costs time in proportion
    /// to the number of pairs. With duplicate keys the first pair wins. With no match the result is
    /// -1.
    /// </summary>
    private int FindIndexMapping(int key)
    {
        int value = -1;
        for (int i = 0; i < indexMapping.Count; i += 2)
        {
            if (indexMapping[i] == key)
            {
                // This is the partner value that follows the matched key.
                value = indexMapping[i + 1];
                break;
            }
        }

        return value;
    }

    /// <inheritdoc />
    public object this[string name] => throw new NotSupportedException();

    /// <inheritdoc />
    public int Depth => dataReader.Depth;

    /// <inheritdoc />
    public bool IsClosed => dataReader.IsClosed;

    /// <inheritdoc />
    public int RecordsAffected => dataReader.RecordsAffected;

    /// <inheritdoc />
    public int FieldCount => dataReader.FieldCount;

    /// <inheritdoc />
    public void Close() => dataReader.Close();

    /// <inheritdoc />
    public void Dispose()
    {
        dataReader.Dispose();
        // Reset runs only after the wrapped reader is disposed; if that Dispose throws, Reset is
        // skipped.
        dataCommand.Reset();
    }

    /// <inheritdoc />
    public bool GetBoolean(int i)
    {
        // Every typed getter below follows this pattern: map the index, read the mapped column, or
        // fall back to a default.
        var columnIndex = FindIndexMapping(i);

        if (columnIndex > -1)
        {
            return dataReader.GetBoolean(columnIndex);
        }

        // An unmapped column gives false, the same as a stored false; only IsDBNull tells the two
        // apart.
        return false;
    }

    /// <inheritdoc />
    public byte GetByte(int i)
    {
        var columnIndex = FindIndexMapping(i);

        if (columnIndex > -1)
        {
            return dataReader.GetByte(columnIndex);
        }

        return 0;
    }

    /// <inheritdoc />
    public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
        var columnIndex = FindIndexMapping(i);

        if (columnIndex > -1)
        {
            return dataReader.GetBytes(columnIndex, fieldOffset, buffer, bufferoffset, length);
        }

        // For an unmapped column, zero is reported as the length read and the buffer is left
        // untouched.
        return 0;
    }

    /// <inheritdoc />
    public char GetChar(int i)
    {
        var columnIndex = FindIndexMapping(i);

        if (columnIndex > -1)
        {
            return dataReader.GetChar(columnIndex);
        }

        return '\0';
    }

    /// <inheritdoc />
    public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
        var columnIndex = FindIndexMapping(i);

        if (columnIndex > -1)
        {
            return dataReader.GetChars(columnIndex, fieldoffset, buffer, bufferoffset, length);
        }

        return 0;
    }

    /// <inheritdoc />
    public IDataReader GetData(int i) => throw new NotSupportedException();

    /// <inheritdoc />
    public string GetDataTypeName(int i) => throw new NotSupportedException();

    /// <inheritdoc />
    public DateTime GetDateTime(int i)
    {
        var columnIndex = FindIndexMapping(i);

        if (columnIndex > -1)
        {
            return dataReader.GetDateTime(columnIndex);
        }

        return default;
    }

    /// <inheritdoc />
    public decimal GetDecimal(int i)
    {
        var columnIndex = FindIndexMapping(i);

        if (columnIndex > -1)
        {
            return dataReader.GetDecimal(columnIndex);
        }

        return 0;
    }

    /// <inheritdoc />
    public double GetDouble(int i)
    {
        var columnIndex = FindIndexMapping(i);

        if (columnIndex > -1)
        {
            return dataReader.GetDouble(columnIndex);
        }

        return 0;
    }

    /// <inheritdoc />
    public Type GetFieldType(int i) => throw new NotSupportedException();

    /// <inheritdoc />
    public float GetFloat(int i)
    {
        var columnIndex = FindIndexMapping(i);

        if (columnIndex > -1)
        {
            return dataReader.GetFloat(columnIndex);
        }

        return 0;
    }

    /// <inheritdoc />
    public Guid GetGuid(int i) => throw new NotSupportedException();

    /// <inheritdoc />
    public short GetInt16(int i)
    {
        var columnIndex = FindIndexMapping(i);

        if (columnIndex > -1)
        {
            return dataReader.GetInt16(columnIndex);
        }

        return 0;
    }

    /// <inheritdoc />
    public int GetInt32(int i)
    {
        var columnIndex = FindIndexMapping(i);

        if (columnIndex > -1)
        {
            return dataReader.GetInt32(columnIndex);
        }

        return 0;
    }

    /// <inheritdoc />
    public long GetInt64(int i)
    {
        var columnIndex = FindIndexMapping(i);

        if (columnIndex > -1)
        {
            return dataReader.GetInt64(columnIndex);
        }

        return 0;
    }

    /// <inheritdoc />
    public string GetName(int i) => throw new NotSupportedException();

    /// <inheritdoc />
    public int GetOrdinal(string name) => throw new NotSupportedException();

    /// <inheritdoc />
    public DataTable GetSchemaTable() => dataReader.GetSchemaTable();

    /// <inheritdoc />
    public string GetString(int i)
    {
        var columnIndex = FindIndexMapping(i);

        if (columnIndex > -1)
        {
            return dataReader.GetString(columnIndex);
        }

        // An unmapped column reads as a null string, not as an empty one.
        return null;
    }

    /// <inheritdoc />
    public object GetValue(int i)
    {
        var columnIndex = FindIndexMapping(i);

        if (columnIndex > -1)
        {
            return dataReader.GetValue(columnIndex);
        }

        return null;
    }

    /// <inheritdoc />
    public int GetValues(object[] values) => throw new NotSupportedException();

    /// <inheritdoc />
    public bool IsDBNull(int i)
    {
        var columnIndex = FindIndexMapping(i);

        if (columnIndex > -1)
        {
            return dataReader.IsDBNull(columnIndex);
        }

        // An unmapped index is reported as a database null, which fits the default values the
        // getters return.
        return true;
    }

    /// <inheritdoc />
    public bool NextResult() => dataReader.NextResult();

    /// <inheritdoc />
    public bool Read() => dataReader.Read();
}

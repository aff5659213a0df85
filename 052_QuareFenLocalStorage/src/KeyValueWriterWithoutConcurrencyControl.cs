/*
 * Writer used by SetValue, SetValues, RemoveKey and RemoveKeys, with no version checks: rows are
 * addressed by id when the service knows it, otherwise by name and category id.
 */
using System;
namespace QuareFen.LocalStorage;

internal sealed class KeyValueWriterWithoutConcurrencyControl : KeyValueWriter
{
    public KeyValueWriterWithoutConcurrencyControl(
        DataStorage dataStorage,
        IPreparedDataCommandProvider valueDataCommandProvider)
        : base(dataStorage, valueDataCommandProvider)
    {
    }

    public void RemoveKey(long id)
    {
        ExecuteNonQuery(DataCommandType.RemoveKeyValueByIdConcurrenceControlNone, new object?[] { id }, -1);
    }

    public void RemoveKey(string name, long categoryId)
    {
        ExecuteNonQuery(DataCommandType.RemoveKeyValueByKeyConcurrenceControlNone, new object?[] { name, categoryId }, -1);
    }

    /// <summary>
    /// The insert comes first; if it gives back no id the key is taken to exist and its value is
    /// updated by name and category id instead.
    /// </summary>
    public void SetValue(string name, long categoryId, object? value)
    {
        if (!TryInsertOrReviveDeletedByKey(name, categoryId, value, out _))
        {
            _ = UpdateKeyValue(name, categoryId, value);
        }
    }

    /// <summary>
    /// Both null and DBNull.Value select the null-value update commands.
    /// </summary>
    private static bool IsNullValue(object? value)
    {
        return value == null || value == DBNull.Value;
    }

    private bool KeyExists(string name, long categoryId)
    {
        return TryReadScalarValue<long>(DataCommandType.ReadIdByKey, new object?[] { name, categoryId }, out long id, -1);
    }

    /// <summary>
    /// The value is written for the id whatever has changed since it was read, so the last writer
    /// wins.
    /// </summary>
    public void SetValue(long id, object? value)
    {
        UpdateKeyValue(id, value);
    }

    private void UpdateKeyValue(long id, object? value)
    {
        if (!IsNullValue(value))
        {
            _ = TryReadScalarValue<long>(
                DataCommandType.UpdateValueByIdConcurrencyControlNone,
                new object?[] { id, value },
                out long _,
                1);
        }
        else
        {
            _ = TryReadScalarValue<long>(
                DataCommandType.UpdateValueByIdWithNullValueConcurrencyControlNone,
                new object?[] { id, value },
                out long _,
                1);
        }
    }

    /// <summary>
    /// Returns the id read back by the update; SetValue(string, long, object?) discards it.
    /// </summary>
    private long UpdateKeyValue(string name, long categoryId, object? value)
    {
        if (!IsNullValue(value))
        {
            _ = TryReadScalarValue<long>(
                DataCommandType.UpdateValueByKeyConcurrencyControlNone,
                new object?[] { name, categoryId, value },
                out long id,
                2);
            return id;
        }
        else
        {
            _ = TryReadScalarValue<long>(
                DataCommandType.UpdateValueByKeyWithNullValueConcurrencyControlNone,
                new object?[] { name, categoryId, value },
                out long id,
                2);
            return id;
        }
    }
}

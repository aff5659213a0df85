/*
 * Writer used by SetValuesAtomic for optimistic concurrency: updates and removals carry the
 * version id read before the write, and a zero result becomes a ConcurrencyControlException, which
 * SetValuesAtomic answers by re-reading and retrying. Creating a key throws the same exception
 * type when the insert gives back no id, e.g. because another writer created it first.
 */
namespace QuareFen.LocalStorage;

internal class KeyValueWriterWithConcurrencyControl : KeyValueWriter
{
    public KeyValueWriterWithConcurrencyControl(
        DataStorage dataStorage,
        IPreparedDataCommandProvider dataCommandProvider)
        : base(dataStorage, dataCommandProvider)
    {
    }

    public void RemoveKey(long id, long versionId)
    {
        TryReadScalarValue<long>(
            DataCommandType.RemoveKeyValueByIdConcurrenceControlOptimistic,
            new object?[] { id, versionId },
            out long rowsAffected,
            -1);

        // Zero means no row matched both id and version id, so the key changed or is gone since it
        // was read.
        if (rowsAffected == 0)
        {
            ThrowConcurrencyExceptionKeyHasBeenModifiedOrDoesNotExists(id);
        }
    }

    public void CreateNew(string name, long categoryId, object? value, out long id)
    {
        if (!TryInsertOrReviveDeletedByKey(name, categoryId, value, out id))
        {
            throw new ConcurrencyControlException(
                $"Key \"{name}:{categoryId}\" already exists",
                ConcurrencyControlErrorType.KeyAlreadyExists);
        }
    }

    public void SetValue(long id, object? value, long versionId)
    {
        if (value != null)
        {
            TryReadScalarValue<long>(
                DataCommandType.UpdateValueByIdConcurrenceControlOptimistic,
                new object?[] { id, value, versionId },
                out long rowsAffected,
                1);

            // A zero update result is checked again with ExistsByIdAndVersionId, and only a zero
            // from that check as well counts as a conflict.
            if (rowsAffected == 0)
            {
                TryReadScalarValue<long>(
                    DataCommandType.ExistsByIdAndVersionId,
                    new object?[] { id, versionId },
                    out rowsAffected,
                    -1);

                if (rowsAffected == 0)
                {
                    ThrowConcurrencyExceptionKeyHasBeenModifiedOrDoesNotExists(id);
                }
            }
        }
        else
        {
            // Null values use their own update command, followed by the same existence check.
            TryReadScalarValue<long>(
                DataCommandType.UpdateValueByIdWithNullValueConcurrenceControlOptimistic,
                new object?[] { id, value, versionId },
                out long rowsAffected,
                1);

            if (rowsAffected == 0)
            {
                TryReadScalarValue<long>(
                    DataCommandType.ExistsByIdAndVersionId,
                    new object?[] { id, versionId },
                    out rowsAffected,
                    -1);

                if (rowsAffected == 0)
                {
                    ThrowConcurrencyExceptionKeyHasBeenModifiedOrDoesNotExists(id);
                }
            }
        }
    }

    private static void ThrowConcurrencyExceptionKeyHasBeenModifiedOrDoesNotExists(string key)
    {
        throw new ConcurrencyControlException(
            $"Key \"{key}\" has been modified",
            ConcurrencyControlErrorType.KeyHasBeenModifiedOrDoesNotExist);
    }

    private static void ThrowConcurrencyExceptionKeyHasBeenModifiedOrDoesNotExists(long id)
    {
        throw new ConcurrencyControlException(
            $"Key with id=\"{id}\" has been modified",
            ConcurrencyControlErrorType.KeyHasBeenModifiedOrDoesNotExist);
    }
}

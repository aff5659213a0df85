/*
 * Base for both writers, opening storage operations with read-write access;
 * TryInsertOrReviveDeletedByKey runs that command with name, category id and value and reports
 * whether an id was read back.
 */
namespace QuareFen.LocalStorage;

internal abstract class KeyValueWriter : DataStorageOperations
{
    public KeyValueWriter(
        DataStorage dataStorage,
        IPreparedDataCommandProvider dataCommandProvider)
        : base(dataStorage, AccessType.ReadWrite, dataCommandProvider)
    {
    }

    protected bool TryInsertOrReviveDeletedByKey(string name, long categoryId, object? value, out long id)
    {
        return TryReadScalarValue<long>(
            DataCommandType.InsertOrReviveDeletedByKey,
            new object?[] { name, categoryId, value },
            out id,
            2);
    }

    protected override void OnCommitChanges()
    {
        base.OnCommitChanges();
    }
}

/*
 * Declares storage of a single write-operations count, which may read as null and can be cleared.
 */
namespace Synchronizer.Storage.Contracts
{
    public interface IWriteOperationsCountRepository
    {
        long? GetWriteOperationsCount();

        void SetWriteOperationsCount(long writeOperationsCount);

        void DeleteAll();
    }
}

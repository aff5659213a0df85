/*
 * Contract for a single Clean operation with no arguments or result.
 */
namespace Synchronizer.Storage
{
    public interface IDBCleaner
    {
        void Clean();
    }
}

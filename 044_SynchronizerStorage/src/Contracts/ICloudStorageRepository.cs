/*
 * Contract for storing, reading and clearing the single-row cloud storage maximum and size record.
 */
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Contracts
{
    public interface ICloudStorageRepository
    {
        void SetCloudStorage(DbCloudStorage cloudStorage);

        DbCloudStorage GetCloudStorage();

        void DeleteAll();
    }
}

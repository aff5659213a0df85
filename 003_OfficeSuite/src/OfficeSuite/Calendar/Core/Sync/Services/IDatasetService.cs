/*
 * Basic store operations on event datasets keyed by unique identifier: existence check, insert,
 * delete, update and identifier change. Each takes its own options object and returns a success
 * flag.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services
{
    using OfficeSuite.Calendar.Core.Sync.Services.Options;
    using OfficeSuite.Calendar.Storage.Data;

    public interface IDatasetService
    {
        bool DatasetExists(string uniqueIdentifier);

        bool Insert(EventDataset eventDataset, InsertOptions options);

        bool Delete(EventDataset eventDataset, DeleteOptions options);

        bool Update(EventDataset updatedDataset, UpdateOptions options);

        bool UpdateUniqueIdentifier(EventDataset dataset, UpdateUniqueIdentifierOptions options);
    }
}

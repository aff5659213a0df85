/*
 * Try-pattern lookup that returns true and outputs a synchronizable form of the given dataset when
 * one is available.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.ClientToServer
{
    using OfficeSuite.Calendar.Storage.Data;

    public interface ISynchronizableDatasetProvider
    {
        bool TryGetSynchronizableDataset(EventDataset dataset, out EventDataset synchronizableDataset);
    }
}

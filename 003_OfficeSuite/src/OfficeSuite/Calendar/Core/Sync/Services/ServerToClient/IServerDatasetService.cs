/*
 * Server-to-client dataset store that adds UpdateIfUnchanged, which takes the original dataset
 * alongside the update for a conditional write.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.ServerToClient
{
    using OfficeSuite.Calendar.Core.Sync.Services.Options;
    using OfficeSuite.Calendar.Storage.Data;

    public interface IServerDatasetService : IDatasetService
    {
        bool UpdateIfUnchanged(EventDataset originalDataset, EventDataset updatedDataset, UpdateOptions options);
    }
}

using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Storage.Data;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.Sync.Services.Data.ServerToClient
{
    /// <summary>
    /// Dataset storage for changes pulled from the server.
    /// </summary>
    public interface IServerDatasetService : IDatasetService
    {
        /// <summary>
        /// Updates entry based on version check with post-processing and email-sending.
        /// </summary>
        bool UpdateIfUnchanged(EventDataset originalDataset, EventDataset updatedDataset, UpdateOptions options);

        /// <summary>
        /// Attempts to update remote id and eTag.
        /// </summary>
        bool TrySetRemoteIdAndETag(string componentId, ulong folderId, Dictionary<long, CalendarEventResourceMetadata> eventMetadatas);

        /// <summary>
        /// Attempts to clear specified sync flag.
        /// Does not update the version.
        /// </summary>
        bool TryClearFlag(string componentId, ulong folderId, SyncFlag syncFlag);
    }
}

/*
 * Extends the drawing index with sync records: deleted and pending entries, lookup by id, bulk
 * adding, and finalizing an upload or deletion with a timestamp.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PDFCommon.Stamps
{
    public interface ISyncedDrawingsStorageIndex : IDrawingsStorageIndex
    {
        List<SyncedIndexEntry> DeletedEntries { get; }

        List<SyncedIndexEntry> PendingEntries { get; }

        SyncedIndexEntry Find(string id);

        Task AddEntriesAsync(List<SyncedIndexEntry> entries);

        Task FinalizeUploadAsync(string id, long timestamp);

        Task FinalizeDeletionAsync(string id, long timestamp);
    }
}

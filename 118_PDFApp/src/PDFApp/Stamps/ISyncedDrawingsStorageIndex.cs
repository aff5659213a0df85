/*
 * Extends the drawings index with sync bookkeeping: lists of pending and deleted entries, lookup
 * by id, bulk addition, and calls that finalize an upload or deletion with a timestamp.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PDFApp.Stamps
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

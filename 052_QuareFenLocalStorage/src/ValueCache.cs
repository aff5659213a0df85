/*
 * Per-id cache of StorageValue entries whose version only moves forward: an entry is replaced only
 * by a higher VersionId and dropped only when a higher version is reported. The class takes no
 * lock itself; SyncRoot is the object it offers for locking.
 */
using System.Collections.Generic;

namespace QuareFen.LocalStorage
{
    internal class ValueCache
    {
        private readonly Dictionary<long, StorageValue> valuesCache = new Dictionary<long, StorageValue>();

        public object SyncRoot { get; } = new object();

        public bool TryGet(long id, out StorageValue versionedValue)
        {
            return valuesCache.TryGetValue(id, out versionedValue);
        }

        /// <summary>
        /// Stores the value only when it is newer than the cached one.
        /// </summary>
        public bool TryAddOrUpdate(long id, StorageValue storageValue)
        {
            // For example, with version 5 cached, storing version 5 again returns false, while
            // version 6 replaces the entry.
            if (!valuesCache.TryGetValue(id, out var cached) || cached.VersionId < storageValue.VersionId)
            {
                valuesCache[id] = storageValue;
                return true;
            }

            return false;
        }

        public void Invalidate(long id, long versionId)
        {
            if (valuesCache.TryGetValue(id, out var cached) && cached.VersionId < versionId)
            {
                valuesCache.Remove(id);
            }
        }
    }
}

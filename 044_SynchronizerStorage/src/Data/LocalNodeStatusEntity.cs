/*
 * Holds a local node's sync status, its count of syncing children and two timestamps. Status and
 * count are read-only, so each change builds a new instance from an existing one.
 */
using System;

namespace Synchronizer.Storage.Data
{

    public class LocalNodeStatusEntity
    {
        public LocalNodeStatusEntity(Enumerations.Status status)
        {
            this.Status = status;
            SyncingChildrenCount = 0;
            DateModifiedBySynchronizerUtc = null;
            LastChangedDateUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// A status change keeps the child count, clears the synchronizer date and stamps the
        /// current UTC time.
        /// </summary>
        public LocalNodeStatusEntity(LocalNodeStatusEntity source, Enumerations.Status newStatus)
        {
            this.Status = newStatus;
            SyncingChildrenCount = source.SyncingChildrenCount;
            DateModifiedBySynchronizerUtc = null;
            LastChangedDateUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// A count change keeps the status and both dates. For example, a count of 2 with a delta
        /// of -1 gives 1.
        /// </summary>
        public LocalNodeStatusEntity(LocalNodeStatusEntity source, int syncingChildrenCountDelta)
        {
            this.Status = source.Status;
            DateModifiedBySynchronizerUtc = source.DateModifiedBySynchronizerUtc;
            SyncingChildrenCount = source.SyncingChildrenCount + syncingChildrenCountDelta;
            LastChangedDateUtc = source.LastChangedDateUtc;
        }

        public Enumerations.Status Status { get; }
        public int SyncingChildrenCount { get; }
        public DateTime? DateModifiedBySynchronizerUtc { get; set; }
        public DateTime LastChangedDateUtc { get; set; }

    }

}

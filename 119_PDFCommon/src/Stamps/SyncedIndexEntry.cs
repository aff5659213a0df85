/*
 * Tracks one drawing's sync state as an integer status with four values: pending upload, pending
 * deletion from the cloud, deleted from the cloud, and synced. The boolean properties read this
 * status and the Mark methods change it.
 */
namespace PDFCommon.Stamps
{
    public class SyncedIndexEntry
    {
        /// <summary>
        /// Status is compared against these raw numbers, so renumbering them changes the meaning of
        /// any stored status.
        /// </summary>
        private const int PendingUploadToCloudValue = 0;
        private const int PendingDeletionFromCloudValue = 1;
        private const int DeletedFromCloudValue = 2;
        private const int Synced = 3;

        #region properties
        public string Id { get; set; }
        public int Status { get; set; }
        public long Timestamp { get; set; }

        public bool PendingUpload
        {
            get { return Status == PendingUploadToCloudValue; }
        }

        public bool PendingDeletionFromCloud
        {
            get { return PendingDeletionFromCloudValue == Status; }
        }

        public bool PendingSync
        {
            get { return PendingUpload || PendingDeletionFromCloud; }
        }

        public bool Deleted
        {
            // True both while the cloud deletion is pending and after it has completed.
            get { return PendingDeletionFromCloud || DeletedFromCloudValue == Status; }
        }
        #endregion

        public SyncedIndexEntry()
        {
            Status = Synced;
        }

        public SyncedIndexEntry(string id, long timestamp)
            : this()
        {
            Id = id;
            Timestamp = timestamp;
            // Timestamp 0 means the cloud has not assigned one yet, so the entry starts pending
            // upload; any other value starts it synced.
            Status = timestamp == 0 ? PendingUploadToCloudValue : Synced;
        }

        #region status change methods
        public void MarkDeletedLocally()
        {
            // An already deleted entry keeps its status, so a cloud-deleted entry never goes back
            // to pending deletion.
            if (this.Deleted)
                return;
            
            Status = PendingDeletionFromCloudValue;
        }

        public void MarkDeletedFromCloud(long timestamp)
        {
            Status = DeletedFromCloudValue;
            Timestamp = timestamp;
        }

        public void MarkSynced(long timestamp)
        {
            Status = Synced;
            Timestamp = timestamp;
        }
        #endregion
    }
}

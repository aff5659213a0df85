using Synchronizer.Storage.Contracts;

namespace Synchronizer.Storage
{
    /// <summary>
    /// Clears the synchronisation state kept in the sync database, as when the user picks a new or
    /// different sync folder; the account record and the settings stay.
    /// </summary>
    public class DBCleaner : IDBCleaner
    {
        private readonly ISyncedNodeRepository syncedNodeRepository;
        private readonly IUploadSessionRepository uploadSessionRepository;
        private readonly ILimitedRecentRepository recentRepository;
        private readonly IPendingNodeRepository pendingNodeRepository;
        private readonly IWriteOperationsCountRepository writeOperationsCountRepository;
        private readonly ICloudStorageRepository cloudStorageRepository;

        public DBCleaner(ISyncedNodeRepository syncedNodeRepository, IUploadSessionRepository uploadSessionRepository,
            ILimitedRecentRepository recentRepository, IPendingNodeRepository pendingNodeRepository,
            IWriteOperationsCountRepository writeOperationsCountRepository, ICloudStorageRepository cloudStorageRepository)
        {
            this.syncedNodeRepository = syncedNodeRepository;
            this.uploadSessionRepository = uploadSessionRepository;
            this.recentRepository = recentRepository;
            this.pendingNodeRepository = pendingNodeRepository;
            this.writeOperationsCountRepository = writeOperationsCountRepository;
            this.cloudStorageRepository = cloudStorageRepository;
        }

        public void Clean()
        {
            syncedNodeRepository.DeleteAll();
            uploadSessionRepository.DeleteAll();
            recentRepository.DeleteAll();
            pendingNodeRepository.DeleteAll();
            writeOperationsCountRepository.DeleteAll();
            cloudStorageRepository.DeleteAll();
        }
    }
}

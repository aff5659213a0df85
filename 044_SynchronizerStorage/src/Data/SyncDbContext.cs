/*
 * Opens a LinqToDB connection to the sync SQLite database and exposes its tables as properties;
 * each property calls GetTable afresh, which only builds a query source and reads no data until
 * the query is enumerated.
 */
using LinqToDB;
using LinqToDB.Data;

namespace Synchronizer.Storage.Data
{
    public class SyncDbContext : DataConnection
    {
        private const string DatabaseProvider = "SQLite";

        public SyncDbContext(string connectionString) : base(DatabaseProvider, connectionString)
        {
        }

        public ITable<DbSyncedNode> SyncedNode => this.GetTable<DbSyncedNode>();

        public ITable<DbUploadSession> UploadSession => this.GetTable<DbUploadSession>();

        public ITable<DbRecentFile> RecentFile => this.GetTable<DbRecentFile>();

        public ITable<DbWriteOperationsCount> WriteOperationsCount => this.GetTable<DbWriteOperationsCount>();

        public ITable<DbCloudStorage> CloudStorage => this.GetTable<DbCloudStorage>();

        public ITable<PendingLocalNode> PendingLocalNode => this.GetTable<PendingLocalNode>();

        public ITable<PendingCloudNode> PendingCloudNode => this.GetTable<PendingCloudNode>();

        /// <summary>
        /// AccountInfo and CloudStorage hold one row each, since their entity Ids are fixed at 1.
        /// </summary>
        public ITable<DbAccountInfo> AccountInfo => this.GetTable<DbAccountInfo>();

        public ITable<CloudDirectory> CloudDirectories => this.GetTable<CloudDirectory>();

        public ITable<SelectiveSyncDirectory> SelectiveSyncDirectories => this.GetTable<SelectiveSyncDirectory>();
    }
}

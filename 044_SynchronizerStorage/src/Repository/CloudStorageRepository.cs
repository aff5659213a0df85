using System.Linq;
using LinqToDB;
using QuareFen.Storage.SQLite;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Repository
{
    /// <summary>
    /// The cloud space figures in the one row of cloud_storage.
    /// </summary>
    public class CloudStorageRepository : BaseRepository<DbCloudStorage>, ICloudStorageRepository
    {
        public CloudStorageRepository(IDbContextFactory<SyncDbContext> dbContextFactory) : base(dbContextFactory)
        {
        }

        public void SetCloudStorage(DbCloudStorage cloudStorage) => InsertOrReplace(cloudStorage);

        /// <summary>
        /// Null when none was stored.
        /// </summary>
        public DbCloudStorage GetCloudStorage()
        {
            using SyncDbContext context = CreateContext();
            return context.CloudStorage.FirstOrDefault();
        }

        protected override ITable<DbCloudStorage> GetTable(SyncDbContext context) => context.CloudStorage;
    }
}

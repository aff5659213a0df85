/*
 * Stores one write-operations counter as a single row with a fixed Id in the sync database. Get
 * returns null until the counter is first set, set inserts or overwrites that row, and DeleteAll
 * clears the table so get returns null again.
 */
using LinqToDB;
using QuareFen.Storage.SQLite;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;
using System.Linq;

namespace Synchronizer.Storage.Repository
{
    public class WriteOperationsCountRepository : IWriteOperationsCountRepository
    {
        /// <summary>
        /// Every read and write targets this Id, so this class keeps a single counter row.
        /// </summary>
        private const int Id = 1;
        private readonly IDbContextFactory<SyncDbContext> dbContextFactory;

        public WriteOperationsCountRepository(IDbContextFactory<SyncDbContext> dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        public long? GetWriteOperationsCount()
        {
            using SyncDbContext dbContext = CreateContext();
            DbWriteOperationsCount entity = dbContext.WriteOperationsCount.FirstOrDefault(x => x.Id == Id);
            // Null when no row exists, which tells a counter that was never set apart from a count
            // of zero.
            return entity?.WriteOperationsCount;
        }

        public void SetWriteOperationsCount(long newWriteOperationsCount)
        {
            using SyncDbContext dbContext = CreateContext();
            var entity = new DbWriteOperationsCount
            {
                Id = Id,
                WriteOperationsCount = newWriteOperationsCount,
            };

            _ = dbContext.InsertOrReplace(entity);
        }

        public void DeleteAll()
        {
            using SyncDbContext dbContext = CreateContext();
            _ = dbContext.WriteOperationsCount.Delete();
        }

        private SyncDbContext CreateContext()
        {
            return dbContextFactory.Create();
        }
    }
}

/*
 * Creates a new SyncDbContext from the sync connection string on every Create call;
 * UploadSessionRepository wraps each one it creates in a using block.
 */
using QuareFen.Storage.SQLite;
using Synchronizer.Storage.Configuration;

namespace Synchronizer.Storage.Data
{
    public class SyncDbContextFactory : IDbContextFactory<SyncDbContext>
    {
        private readonly IDbConfiguration dbConfiguration;

        public SyncDbContextFactory(IDbConfiguration dbConfiguration)
        {
            this.dbConfiguration = dbConfiguration;
        }

        public SyncDbContext Create()
        {
            return new SyncDbContext(dbConfiguration.SyncDbConnectionString);
        }
    }
}

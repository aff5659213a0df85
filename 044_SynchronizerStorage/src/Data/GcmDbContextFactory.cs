/*
 * Builds a new GcmDbContext from the Gcm connection string on each Create call; the caller owns
 * and disposes the returned connection.
 */
using QuareFen.Storage.SQLite;
using Synchronizer.Storage.Configuration;

namespace Synchronizer.Storage.Data
{
    public class GcmDbContextFactory : IDbContextFactory<GcmDbContext>
    {
        private readonly IDbConfiguration dbConfiguration;

        public GcmDbContextFactory(IDbConfiguration dbConfiguration)
        {
            this.dbConfiguration = dbConfiguration;
        }

        public GcmDbContext Create()
        {
            return new GcmDbContext(dbConfiguration.GcmDBConnectionString);
        }
    }
}

/*
 * Builds a new CacheDbContext from the configured cache connection string on every Create call, so
 * each caller owns and must dispose the connection it gets.
 */
using QuareFen.Storage.SQLite;

namespace Synchronizer.Storage.Data;

public class CacheDbContextFactory : IDbContextFactory<CacheDbContext>
{
    private readonly Configuration.IDbConfiguration dbConfiguration;

    public CacheDbContextFactory(Configuration.IDbConfiguration dbConfiguration)
    {
        this.dbConfiguration = dbConfiguration;
    }

    public CacheDbContext Create()
    {
        return new CacheDbContext(this.dbConfiguration.CacheDbConnectionString);
    }
}

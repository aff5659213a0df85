/*
 * Stores one string value in the cache table under the fixed key InAppStatuses. Each call opens
 * its own context from the factory and disposes it when the method returns.
 */
using System.Linq;
using QuareFen.Storage.SQLite;
using LinqToDB;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Repository;

public class CacheRepository : ICacheRepository
{
    private const string InAppStatusesKey = "InAppStatuses";

    private readonly IDbContextFactory<CacheDbContext> dbContextFactory;

    public CacheRepository(IDbContextFactory<CacheDbContext> dbContextFactory)
    {
        this.dbContextFactory = dbContextFactory;
    }

    public string? GetInAppStatuses()
    {
        using CacheDbContext dbContext = CreateContext();
        // Yields null until SetInAppStatuses has written the row at least once.
        var cache = dbContext.Cache.FirstOrDefault(s => s.Key == InAppStatusesKey);

        if (cache != null)
        {
            return cache.Value;
        }

        return null;
    }

    public void SetInAppStatuses(string value)
    {
        using CacheDbContext dbContext = CreateContext();
        var cache = new Cache
        {
            Key = InAppStatusesKey,
            Value = value
        };

        // Key is the primary key, so this overwrites any earlier value and the table holds at most
        // one InAppStatuses row.
        dbContext.InsertOrReplace(cache);
    }

    private CacheDbContext CreateContext()
    {
        return dbContextFactory.Create();
    }
}

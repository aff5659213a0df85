/*
 * Opens a LinqToDB connection through the SQLite provider and exposes the cache table as a
 * queryable ITable.
 */
using LinqToDB;
using LinqToDB.Data;

namespace Synchronizer.Storage.Data;

public class CacheDbContext : DataConnection
{
    private const string DatabaseProvider = "SQLite";

    public CacheDbContext(string connectionString) : base(DatabaseProvider, connectionString)
    {
    }

    public ITable<Cache> Cache => this.GetTable<Cache>();
}

/*
 * Reads and writes DbCloudRecentFile rows in the recent-files database, opening and disposing a
 * RecentFilesDbContext per call. None of the methods uses a transaction.
 */
using System.Collections.Generic;
using System.Linq;
using QuareFen.Storage.SQLite;
using LinqToDB;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Repository;

public class RecentRepository : IRecentRepository
{
    private readonly IDbContextFactory<RecentFilesDbContext> dbContextFactory;

    public RecentRepository(IDbContextFactory<RecentFilesDbContext> dbContextFactory)
    {
        this.dbContextFactory = dbContextFactory;
    }

    public IReadOnlyCollection<DbCloudRecentFile> GetAll()
    {
        using RecentFilesDbContext dbContext = CreateContext();
        // Materialised before the context is disposed at the end of the method.
        return dbContext.RecentFile.ToList();
    }

    public void Update(DbCloudRecentFile item)
    {
        using RecentFilesDbContext dbContext = CreateContext();
        // Matches the row by its Key primary key and overwrites the other columns with the item's
        // values.
        dbContext.Update(item);
    }

    public DbCloudRecentFile? GetByKey(string cloudFileKey)
    {
        using RecentFilesDbContext dbContext = CreateContext();

        // Returns null when no row has this key.
        return dbContext.RecentFile.FirstOrDefault(dbRecent => dbRecent.Key == cloudFileKey);
    }

    public void DeleteAll()
    {
        using RecentFilesDbContext dbContext = CreateContext();
        dbContext.RecentFile.Delete();
    }

    public void InsertOrReplaceRange(IEnumerable<DbCloudRecentFile> recentFiles)
    {
        using RecentFilesDbContext dbContext = CreateContext();

        // Each file is written separately with no transaction, so an exception partway leaves the
        // earlier files stored; a duplicate key replaces the stored row.
        foreach (DbCloudRecentFile recentFile in recentFiles)
        {
            dbContext.InsertOrReplace(recentFile);
        }
    }

    private RecentFilesDbContext CreateContext()
    {
        return dbContextFactory.Create();
    }
}

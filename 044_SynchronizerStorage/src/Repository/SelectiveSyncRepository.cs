/*
 * Persists SelectiveSyncDirectory rows in the sync database via LinqToDB, opening and disposing a
 * SyncDbContext per call. The multi-row methods, SetSelectiveSyncSelected, Delete and InsertBatch,
 * run in one transaction that is rolled back and rethrown on any exception, so a batch is applied
 * in full or not at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Storage.SQLite;
using LinqToDB;
using LinqToDB.Data;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Repository;

public class SelectiveSyncRepository : ISelectiveSyncRepository
{
    private readonly IDbContextFactory<SyncDbContext> dbContextFactory;

    public SelectiveSyncRepository(IDbContextFactory<SyncDbContext> dbContextFactory)
    {
        this.dbContextFactory = dbContextFactory;
    }

    public IReadOnlyList<SelectiveSyncDirectory> GetSelectiveSyncDirectories()
    {
        using SyncDbContext dbContext = CreateContext();
        // Materialised before the context is disposed.
        return dbContext.SelectiveSyncDirectories.ToList();
    }

    public void SetSelectiveSyncSelected(Dictionary<string, bool> isSelectedByKey)
    {
        using SyncDbContext dbContext = CreateContext();
        // One transaction for all entries, so a failure leaves none of the selection changes
        // stored.
        DataConnectionTransaction transaction = dbContext.BeginTransaction();

        try
        {
            foreach (KeyValuePair<string, bool> kvp in isSelectedByKey)
            {
                var dbDir = new SelectiveSyncDirectory
                {
                    Key = kvp.Key,
                    IsSelected = kvp.Value
                };

                // Replaces the row with the same key, so only Key and IsSelected are written from
                // this entry.
                dbContext.InsertOrReplace(dbDir);
            }
            transaction.Commit();
        }
        catch (Exception)
        {
            transaction.Rollback();
            throw;
        }
    }

    public int Delete(IEnumerable<string> keys)
    {
        using SyncDbContext dbContext = CreateContext();
        DataConnectionTransaction transaction = dbContext.BeginTransaction();

        try
        {
            var affected = 0;
            foreach (string key in keys)
            {
                // Each key is looked up inside the same transaction; a key repeated in the input
                // finds no row the second time, so it is counted once. For example, keys {a, a, b}
                // with only a stored give 1.
                SelectiveSyncDirectory? dir = dbContext.SelectiveSyncDirectories.FirstOrDefault(x => x.Key == key);
                if (dir != null)
                {
                    dbContext.Delete(dir);
                    // Counts rows found, not the value returned by Delete.
                    ++affected;
                }
            }

            // Commit happens before the count is returned, so a returned count means the deletions
            // are stored.
            transaction.Commit();

            return affected;
        }
        catch (Exception)
        {
            transaction.Rollback();
            throw;
        }
    }

    public bool DeleteSelected(string key)
    {
        using SyncDbContext dbContext = CreateContext();

        SelectiveSyncDirectory? dir = dbContext.SelectiveSyncDirectories.FirstOrDefault(x => x.Key == key);
        // Rows that exist but are not selected are left untouched and give false.
        if (dir != null && dir.IsSelected)
        {
            int affected = dbContext.Delete(dir);
            // True only if exactly one row was deleted.
            return affected == 1;
        }

        return false;
    }

    public void InsertBatch(IEnumerable<SelectiveSyncDirectory> selectiveSyncDirectories)
    {
        using SyncDbContext dbContext = CreateContext();
        DataConnectionTransaction transaction = dbContext.BeginTransaction();
        try
        {
            foreach (SelectiveSyncDirectory dir in selectiveSyncDirectories)
            {
                // Plain Insert: an existing key throws, and the rollback below discards all rows
                // inserted in this batch.
                dbContext.Insert(dir);
            }

            transaction.Commit();
        }
        catch (Exception _)
        {
            transaction.Rollback();
            throw;
        }
    }

    public void DeleteAll()
    {
        using SyncDbContext dbContext = CreateContext();
        // Deletes every row in one statement without loading them.
        dbContext.SelectiveSyncDirectories.Delete();
    }

    private SyncDbContext CreateContext()
    {
        return dbContextFactory.Create();
    }
}

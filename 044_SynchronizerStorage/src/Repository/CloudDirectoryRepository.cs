/*
 * Persists CloudDirectory rows in the sync database through LinqToDB. Each method opens its own
 * SyncDbContext and disposes it on return. Only InsertBatch wraps its work in a transaction.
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

public class CloudDirectoryRepository : ICloudDirectoryRepository
{
    private readonly IDbContextFactory<SyncDbContext> dbContextFactory;

    public CloudDirectoryRepository(IDbContextFactory<SyncDbContext> dbContextFactory)
    {
        this.dbContextFactory = dbContextFactory;
    }

    public void InsertOrReplace(CloudDirectory dir)
    {
        using SyncDbContext dbContext = CreateContext();

        dbContext.InsertOrReplace(dir);
    }

    public IReadOnlyList<CloudDirectory> GetCloudDirectories()
    {
        using SyncDbContext dbContext = CreateContext();

        // ToList runs the query before the context is disposed; returning the bare table would
        // query a closed connection.
        return dbContext.CloudDirectories.ToList();
    }

    public bool Delete(string key)
    {
        using SyncDbContext dbContext = CreateContext();

        // Loads the row first so a missing key returns false without issuing a delete.
        CloudDirectory? dir = dbContext.CloudDirectories.FirstOrDefault(x => x.Key == key);
        if (dir != null)
        {
            int affected = dbContext.Delete(dir);
            // True only when exactly one row was removed.
            return affected == 1;
        }

        return false;
    }

    public void InsertBatch(IEnumerable<CloudDirectory> cloudDirectories)
    {
        using SyncDbContext dbContext = CreateContext();
        // Wraps the whole batch in one transaction so the inserts are all-or-nothing.
        DataConnectionTransaction transaction = dbContext.BeginTransaction();
        try
        {
            foreach (CloudDirectory dir in cloudDirectories)
            {
                // Plain Insert, not InsertOrReplace: a key already in the table makes this throw,
                // and the catch then undoes every row inserted so far.
                dbContext.Insert(dir);
            }

            transaction.Commit();
        }
        catch (Exception _)
        {
            transaction.Rollback();
            // The exception is rethrown after rollback, so callers still see the failure.
            throw;
        }
    }

    public void DeleteAll()
    {
        using SyncDbContext dbContext = CreateContext();
        // Issues a single delete over the whole table without loading rows.
        dbContext.CloudDirectories.Delete();
    }

    private SyncDbContext CreateContext()
    {
        return dbContextFactory.Create();
    }
}

/*
 * Persists pending sync items in two tables, cloud items looked up by cloud key and local items
 * looked up by relative path, and answers queries over them. Every public method opens its own
 * short-lived context from the factory and disposes it on return, so calls share no connection and
 * are not atomic with each other. Only SetLockedNodesErrorResolved wraps several writes in one
 * transaction. It marks a local entry and the cloud entries parked under its path as resolved
 * together. Name listing and counting merge both tables and leave out cloud entries already
 * represented by a local entry.
 */
using LinqToDB;
using LinqToDB.Data;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Storage.SQLite;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Synchronizer.Storage.Repository
{
    /// <summary>
    /// One instance serves the combined, cloud-only and local-only repository contracts over the
    /// same tables.
    /// </summary>
    public class PendingNodeRepository : IPendingNodeRepository, IPendingCloudNodeRepository, IPendingLocalNodeRepository
    {
        /// <summary>
        /// Produces a fresh SyncDbContext for each call; no context is kept between calls.
        /// </summary>
        private readonly IDbContextFactory<SyncDbContext> dbContextFactory;
        /// <summary>
        /// Used only to report a failed transaction in SetLockedNodesErrorResolved.
        /// </summary>
        private readonly ILogger logger;

        public PendingNodeRepository(IDbContextFactory<SyncDbContext> dbContextFactory, ILogger logger)
        {
            this.dbContextFactory = dbContextFactory;
            this.logger = logger;
        }

        public IReadOnlyList<PendingCloudNode> GetPendingCloudNodesWithReason(PendingCloudReason reason)
        {
            using SyncDbContext dbContext = CreateContext();
            // ToList runs the query while the context is still open, so callers get loaded objects
            // rather than a deferred query tied to the disposed context.
            return dbContext.PendingCloudNode.Where(x => x.Reason == reason).ToList();
        }

        public IReadOnlyList<PendingCloudNode> GetAllPendingCloudNodes()
        {
            using SyncDbContext dbContext = CreateContext();
            return dbContext.PendingCloudNode.ToList();
        }

        public PendingCloudNode GetPendingCloudNode(string cloudKey)
        {
            using SyncDbContext dbContext = CreateContext();
            // Returns null when no entry has this cloud key.
            return dbContext.PendingCloudNode.FirstOrDefault(x => x.CloudNodeKey == cloudKey);
        }

        public IReadOnlyList<PendingCloudNode> GetPendingCloudNodesWithNotAccessibleLocalRelativePath(string notAccessibleLocalRelativePath)
        {
            using SyncDbContext dbContext = CreateContext();
            // Finds the cloud entries parked under one inaccessible local folder, as stored by
            // AddPendingCloudNodeForAccessDeniedParentDir.
            return dbContext.PendingCloudNode.Where(x => x.NotAccessibleLocalRelativePath == notAccessibleLocalRelativePath).ToList();
        }

        public IReadOnlyList<string> GetAllPendingCloudNodeKeys()
        {
            using SyncDbContext dbContext = CreateContext();
            return dbContext.PendingCloudNode.Select(x => x.CloudNodeKey).ToList();
        }

        public bool DeletePendingCloudNodeWithReason(string cloudKey, PendingCloudReason reason)
        {
            using SyncDbContext dbContext = CreateContext();
            // Delete returns the number of rows removed, so true means at least one matching row
            // existed; an entry with the same key but another reason is left in place.
            return dbContext.PendingCloudNode.Delete(x => x.CloudNodeKey == cloudKey && x.Reason == reason) > 0;
        }

        public bool DeletePendingCloudNode(string cloudKey)
        {
            using SyncDbContext dbContext = CreateContext();
            return dbContext.PendingCloudNode.Delete(x => x.CloudNodeKey == cloudKey) > 0;
        }

        public void Insert(PendingCloudNode entity)
        {
            using SyncDbContext dbContext = CreateContext();
            _ = dbContext.Insert(entity);
        }

        public void InsertOrReplace(PendingCloudNode entity)
        {
            using SyncDbContext dbContext = CreateContext();
            // Inserts the entity, or overwrites the row that has the same primary key.
            _ = dbContext.InsertOrReplace(entity);
        }

        public void Update(PendingCloudNode entity)
        {
            using SyncDbContext dbContext = CreateContext();
            _ = dbContext.Update(entity);
        }

        public IReadOnlyList<PendingLocalNode> GetPendingLocalNodesWithReason(PendingLocalReason reason)
        {
            using SyncDbContext dbContext = CreateContext();
            return dbContext.PendingLocalNode.Where(x => x.Reason == reason).ToList();
        }

        public IReadOnlyList<PendingLocalNode> GetAllPendingLocalNodes()
        {
            using SyncDbContext dbContext = CreateContext();
            return dbContext.PendingLocalNode.ToList();
        }

        public PendingLocalNode GetPendingLocalNode(string localRelativePath)
        {
            using SyncDbContext dbContext = CreateContext();
            // Returns null when no entry has this path.
            return dbContext.PendingLocalNode.FirstOrDefault(x => x.LocalRelativePath == localRelativePath);
        }

        public bool DeletePendingLocalNodeWithReason(string localRelativePath, PendingLocalReason reason)
        {
            using SyncDbContext dbContext = CreateContext();
            return dbContext.PendingLocalNode.Delete(x => x.LocalRelativePath == localRelativePath && x.Reason == reason) > 0;
        }

        public bool DeletePendingLocalNode(string localRelativePath)
        {
            using SyncDbContext dbContext = CreateContext();
            return dbContext.PendingLocalNode.Delete(x => x.LocalRelativePath == localRelativePath) > 0;
        }

        public void Insert(PendingLocalNode entity)
        {
            using SyncDbContext dbContext = CreateContext();
            _ = dbContext.Insert(entity);
        }

        public void InsertOrReplace(PendingLocalNode entity)
        {
            using SyncDbContext dbContext = CreateContext();
            _ = dbContext.InsertOrReplace(entity);
        }

        public void Update(PendingLocalNode entity)
        {
            using SyncDbContext dbContext = CreateContext();
            _ = dbContext.Update(entity);
        }

        public IReadOnlyList<string> GetAllPendingNodeNames()
        {
            return GetAllPendingNodeNamesCore();
        }

        public void DeleteAll()
        {
            using SyncDbContext dbContext = CreateContext();
            // The two tables are cleared by separate statements outside a transaction, so a
            // failure after the first leaves local entries gone and cloud entries intact.
            _ = dbContext.PendingLocalNode.Delete();
            _ = dbContext.PendingCloudNode.Delete();
        }

        public int GetNumberOfPendingNodes()
        {
            // Counts names rather than distinct items, so two entries with the same name count
            // twice, and cloud entries skipped by the name merge are not counted.
            return GetAllPendingNodeNamesCore().Count;
        }

        public void SetLockedNodesErrorResolved(string localRelativePath)
        {
            using (SyncDbContext dbContext = CreateContext())
            {
                // The update of the local entry and of its cloud entries is committed as one unit.
                DataConnectionTransaction toContext = dbContext.BeginTransaction();
                try
                {
                    PendingLocalNode pendingLocalNode = dbContext.PendingLocalNode.FirstOrDefault(x => x.LocalRelativePath == localRelativePath);
                    // With no local entry for the path, nothing is updated, and the cloud entries
                    // under that path stay unresolved.
                    if (pendingLocalNode != null)
                    {
                        pendingLocalNode.IsErrorResolved = true;
                        _ = dbContext.Update(pendingLocalNode);
                        // Cloud entries parked under this path share its access problem, so they
                        // are marked resolved together with it.
                        List<PendingCloudNode> cloudNodesAssociatedWithLocalPath = dbContext.PendingCloudNode.Where(x => x.NotAccessibleLocalRelativePath == localRelativePath).ToList();
                        foreach (PendingCloudNode pendingCloudNode in cloudNodesAssociatedWithLocalPath)
                        {
                            pendingCloudNode.IsErrorResolved = true;
                            _ = dbContext.Update(pendingCloudNode);
                        }

                        toContext.Commit();
                    }
                }
                catch (Exception ex)
                {
                    logger.LogWarn("Cannot update pending nodes", ex);
                    // Undoes any updates made before the failure, then rethrows so the caller sees
                    // the original exception.
                    toContext.Rollback();
                    throw;
                }
            }
        }

        public IReadOnlyList<PendingLocalNode> GetAccessDeniedPendingLocalNodes()
        {
            using SyncDbContext dbContext = CreateContext();
            // Returns both file and directory access-denied entries, resolved or not.
            return dbContext.PendingLocalNode.Where(x => x.Reason == PendingLocalReason.AccessDeniedLocalFile || x.Reason == PendingLocalReason.AccessDeniedLocalDirectory).ToList();
        }

        /// <summary>
        /// Unresolved items that need full control of a file.
        /// </summary>
        public IReadOnlyList<string> GetAllUnresolvedFullAccessDeniedPaths()
        {
            using SyncDbContext dbContext = CreateContext();
            // Entries marked by SetLockedNodesErrorResolved drop out of this list.
            return dbContext.PendingLocalNode.Where(x => !x.IsErrorResolved && x.Reason == PendingLocalReason.AccessDeniedLocalFile && x.AccessRequired == PendingLocalAccess.FullControl)
                .Select(x => x.LocalRelativePath).ToList();
        }

        /// <summary>
        /// Unresolved directories that cannot be listed.
        /// </summary>
        public IReadOnlyList<string> GetAllUnresolvedListDirectoryAccessDeniedPaths()
        {
            using SyncDbContext dbContext = CreateContext();
            return dbContext.PendingLocalNode.Where(x => !x.IsErrorResolved && x.Reason == PendingLocalReason.AccessDeniedLocalDirectory)
                .Select(x => x.LocalRelativePath).ToList();
        }

        public void DeletePendingLocalNodes(IEnumerable<PendingLocalNode> pendingLocalNodes)
        {
            // Paths are collected before the query, so the input is enumerated once and the filter
            // reaches the database as a list of paths.
            List<string> paths = pendingLocalNodes.Select(x => x.LocalRelativePath).ToList();
            using SyncDbContext dbContext = CreateContext();
            // Deletes by path only, so the Reason and the other fields of the passed objects play
            // no part.
            _ = dbContext.PendingLocalNode.Where(x => paths.Contains(x.LocalRelativePath)).Delete();
        }

        /// <summary>
        /// Parks a cloud item under the local folder that cannot be listed; an earlier entry for the
        /// same key is replaced.
        /// </summary>
        public void AddPendingCloudNodeForAccessDeniedParentDir(string cloudKey, string name, string notAccessibleLocalRelativePath)
        {
            // IsErrorResolved is reset to false, so a replaced entry that had been resolved
            // becomes pending again.
            InsertOrReplace(new PendingCloudNode
            {
                CloudNodeKey = cloudKey,
                Name = name,
                NotAccessibleLocalRelativePath = notAccessibleLocalRelativePath,
                Reason = PendingCloudReason.NotAccessibleLocalPath,
                IsErrorResolved = false
            });
        }

        private List<string> GetAllPendingNodeNamesCore()
        {
            // The two tables are read through separate contexts, so the two lists are not one
            // consistent snapshot.
            IReadOnlyList<PendingCloudNode> pendingCloudNodes = GetAllPendingCloudNodes();
            IReadOnlyList<PendingLocalNode> pendingLocalNodes = GetAllPendingLocalNodes();

            var pendingNodeNames = new List<string>(pendingLocalNodes.Select(x => x.Name));
            foreach (PendingCloudNode pendingCloudNode in pendingCloudNodes)
            {
                // Example: a local entry with SyncedCloudKey K1 and a cloud entry K1 parked under
                // a folder add one name, not two; a cloud entry K2 with no parked path is always
                // added.
                if (pendingCloudNode.NotAccessibleLocalRelativePath != null
                    && pendingLocalNodes.Any(x => x.SyncedCloudKey == pendingCloudNode.CloudNodeKey))
                {
                    continue;
                }

                pendingNodeNames.Add(pendingCloudNode.Name);
            }

            return pendingNodeNames;
        }

        private SyncDbContext CreateContext()
        {
            return dbContextFactory.Create();
        }
    }
}

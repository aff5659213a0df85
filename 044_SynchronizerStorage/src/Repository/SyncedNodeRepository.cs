using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LinqToDB;
using QuareFen.Storage.SQLite;
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Repository
{
    /// <summary>
    /// The synced_node table. A node's local path is not stored: it is built from the local names up the
    /// chain of cloud parent keys, and the nodes at the sync root have no parent key.
    /// </summary>
    public class SyncedNodeRepository : BaseRepository<DbSyncedNode>
    {
        public SyncedNodeRepository(IDbContextFactory<SyncDbContext> dbContextFactory) : base(dbContextFactory)
        {
        }

        public IReadOnlyCollection<T> GetNodesByParentKey<T>(string parentKey, Func<DbSyncedNode, T> nodeConverter)
        {
            using SyncDbContext context = CreateContext();
            return context.SyncedNode.Where(x => x.CloudParentNodeKey == parentKey).AsEnumerable().Select(nodeConverter).ToList();
        }

        public DbSyncedNode GetNode(ulong indexNode)
        {
            using SyncDbContext context = CreateContext();
            return context.SyncedNode.FirstOrDefault(x => x.LocalIndexNode == (long)indexNode);
        }

        public DbSyncedNode GetNode(string key)
        {
            using SyncDbContext context = CreateContext();
            return context.SyncedNode.FirstOrDefault(x => x.CloudNodeKey == key);
        }

        public bool Contains(string key)
        {
            using SyncDbContext context = CreateContext();
            return context.SyncedNode.Any(x => x.CloudNodeKey == key);
        }

        /// <summary>
        /// Follows the path's names down from the root, matching local names without regard to case.
        /// </summary>
        public DbSyncedNode GetNodeByRelativeLocalPath(string relativePath)
        {
            using SyncDbContext context = CreateContext();
            DbSyncedNode node = null;
            foreach (string name in relativePath.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
            {
                node = GetChildByLocalName(context, node?.CloudNodeKey, name);
                if (node == null)
                {
                    return null;
                }
            }

            return node;
        }

        public DbSyncedNode GetNodeByParentKeyAndLocalNameCaseInsensitive(string parentKey, string name)
        {
            using SyncDbContext context = CreateContext();
            return GetChildByLocalName(context, parentKey, name);
        }

        public DbSyncedNode GetNodeByParentKeyAndCloudName(string parentKey, string name)
        {
            using SyncDbContext context = CreateContext();
            return context.SyncedNode.FirstOrDefault(x => x.CloudParentNodeKey == parentKey && x.CloudName == name);
        }

        public DbSyncedNode GetNodeByChecksum(string checksum)
        {
            using SyncDbContext context = CreateContext();
            return context.SyncedNode.FirstOrDefault(x => !x.IsDirectory && x.LocalChecksum == checksum);
        }

        /// <summary>
        /// The local names from the root down to the node; the root itself (a null key) and an unknown
        /// key give an empty path.
        /// </summary>
        public string GetRelativeLocalPath(string nodeKey)
        {
            using SyncDbContext context = CreateContext();
            var names = new List<string>();
            DbSyncedNode node = nodeKey == null ? null : context.SyncedNode.FirstOrDefault(x => x.CloudNodeKey == nodeKey);
            while (node != null)
            {
                names.Insert(0, node.LocalName);
                string parentKey = node.CloudParentNodeKey;
                node = parentKey == null ? null : context.SyncedNode.FirstOrDefault(x => x.CloudNodeKey == parentKey);
            }

            return names.Count == 0 ? string.Empty : Path.Combine(names.ToArray());
        }

        public bool TryGetWriteOperationTimestamp(string nodeKey, out long? writeOperationTimestamp)
        {
            DbSyncedNode node = GetNode(nodeKey);
            writeOperationTimestamp = node?.CloudWriteOperationTimestamp;
            return node != null;
        }

        /// <summary>
        /// With updateParents the node's ancestors take the same timestamp, as a write inside a folder
        /// also writes the folders above it.
        /// </summary>
        public void UpdateWriteOperationTimestamp(string nodeKey, long? value, bool updateParents)
        {
            using SyncDbContext context = CreateContext();
            string key = nodeKey;
            do
            {
                string current = key;
                _ = context.SyncedNode.Where(x => x.CloudNodeKey == current).Set(x => x.CloudWriteOperationTimestamp, value).Update();
                key = updateParents ? context.SyncedNode.Where(x => x.CloudNodeKey == current).Select(x => x.CloudParentNodeKey).FirstOrDefault() : null;
            }
            while (key != null);
        }

        /// <summary>
        /// With updatePreviousParentWriteTimestamp, a node that leaves its parent gives that parent its
        /// new write timestamp, since moving it out wrote the parent too.
        /// </summary>
        public void Update(DbSyncedNode node, bool updatePreviousParentWriteTimestamp)
        {
            using SyncDbContext context = CreateContext();
            UpdateCore(context, node, updatePreviousParentWriteTimestamp);
        }

        public void UpdateNodes(IReadOnlyCollection<DbSyncedNode> nodes, bool updatePreviousParentWriteTimestamp)
        {
            using SyncDbContext context = CreateContext();
            using var transaction = context.BeginTransaction();
            foreach (DbSyncedNode node in nodes)
            {
                UpdateCore(context, node, updatePreviousParentWriteTimestamp);
            }

            transaction.Commit();
        }

        public bool DeleteNode(ulong indexNode, out DbSyncedNode deletedNode)
        {
            using SyncDbContext context = CreateContext();
            deletedNode = context.SyncedNode.FirstOrDefault(x => x.LocalIndexNode == (long)indexNode);
            if (deletedNode == null)
            {
                return false;
            }

            return context.Delete(deletedNode) > 0;
        }

        /// <summary>
        /// Deletes the node and everything below it; false when the key is not stored.
        /// </summary>
        public bool DeleteNodeRecursive(string key, out IReadOnlyCollection<DbSyncedNode> deletedNodes)
        {
            using SyncDbContext context = CreateContext();
            var deleted = new List<DbSyncedNode>();
            DbSyncedNode root = context.SyncedNode.FirstOrDefault(x => x.CloudNodeKey == key);
            if (root != null)
            {
                deleted.Add(root);
                for (int i = 0; i < deleted.Count; i++)
                {
                    string parentKey = deleted[i].CloudNodeKey;
                    deleted.AddRange(context.SyncedNode.Where(x => x.CloudParentNodeKey == parentKey).ToList());
                }

                using var transaction = context.BeginTransaction();
                foreach (DbSyncedNode node in deleted)
                {
                    _ = context.Delete(node);
                }

                transaction.Commit();
            }

            deletedNodes = deleted;
            return root != null;
        }

        /// <summary>
        /// After the sync root was copied to a new place, each node takes the index node found at its
        /// relative path there, on the new volume.
        /// </summary>
        public void UpdateDataForMovedRootFolder(string newPath, ulong newIndexNode, uint newVolume, Dictionary<string, ulong> relativePathIndexDictionary)
        {
            List<DbSyncedNode> nodes;
            using (SyncDbContext context = CreateContext())
            {
                nodes = context.SyncedNode.ToList();
            }

            var updated = new List<DbSyncedNode>();
            foreach (DbSyncedNode node in nodes)
            {
                if (relativePathIndexDictionary.TryGetValue(GetRelativeLocalPath(node.CloudNodeKey), out ulong indexNode))
                {
                    node.LocalIndexNode = (long)indexNode;
                    node.LocalVolume = newVolume;
                    updated.Add(node);
                }
            }

            UpdateNodes(updated, false);
        }

        protected override ITable<DbSyncedNode> GetTable(SyncDbContext context) => context.SyncedNode;

        private static DbSyncedNode GetChildByLocalName(SyncDbContext context, string parentKey, string name)
        {
            return context.SyncedNode.Where(x => x.CloudParentNodeKey == parentKey).AsEnumerable()
                .FirstOrDefault(x => string.Equals(x.LocalName, name, StringComparison.OrdinalIgnoreCase));
        }

        private static void UpdateCore(SyncDbContext context, DbSyncedNode node, bool updatePreviousParentWriteTimestamp)
        {
            if (updatePreviousParentWriteTimestamp)
            {
                string previousParentKey = context.SyncedNode.Where(x => x.CloudNodeKey == node.CloudNodeKey).Select(x => x.CloudParentNodeKey).FirstOrDefault();
                if (previousParentKey != null && previousParentKey != node.CloudParentNodeKey)
                {
                    _ = context.SyncedNode.Where(x => x.CloudNodeKey == previousParentKey).Set(x => x.CloudWriteOperationTimestamp, node.CloudWriteOperationTimestamp).Update();
                }
            }

            _ = context.Update(node);
        }
    }
}

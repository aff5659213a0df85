using Synchronizer.Common;
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Converters
{
    /// <summary>
    /// One synced_node row holds both sides of a synced item: the cloud key, parent, name, revision
    /// and write timestamp, and the local index node, volume, name, checksum and times. Size and
    /// content type are shared.
    /// </summary>
    public class DbSyncedNodeConverter
    {
        public SyncedNode ToNode(DbSyncedNode dbNode)
        {
            var cloud = new CloudNode(dbNode.CloudNodeKey, dbNode.IsDirectory)
            {
                ParentKey = dbNode.CloudParentNodeKey,
                HeadRevision = dbNode.CloudHeadRevision,
                WriteOperationTimestamp = dbNode.CloudWriteOperationTimestamp,
                Name = dbNode.CloudName,
                Size = dbNode.Size,
                ContentType = dbNode.ContentType,
                Checksum = dbNode.LocalChecksum,
                Modified = dbNode.LocalModified,
                Created = dbNode.LocalCreated
            };

            var local = new LocalNode((ulong)dbNode.LocalIndexNode, dbNode.LocalVolume, dbNode.IsDirectory)
            {
                Name = dbNode.LocalName,
                Size = dbNode.Size,
                ContentType = dbNode.ContentType,
                Checksum = dbNode.LocalChecksum,
                Modified = dbNode.LocalModified,
                Created = dbNode.LocalCreated
            };

            return new SyncedNode(cloud, local);
        }

        public DbSyncedNode FromNode(SyncedNode node)
        {
            return new DbSyncedNode
            {
                CloudNodeKey = node.Cloud.Key,
                CloudParentNodeKey = node.Cloud.ParentKey,
                CloudHeadRevision = node.Cloud.HeadRevision,
                CloudWriteOperationTimestamp = node.Cloud.WriteOperationTimestamp,
                CloudName = node.Cloud.Name,
                LocalName = node.Local.Name,
                IsDirectory = node.IsDirectory,
                Size = node.Local.Size,
                ContentType = node.Cloud.ContentType ?? node.Local.ContentType,
                LocalIndexNode = (long)node.Local.IndexNode,
                LocalVolume = node.Local.Volume,
                LocalChecksum = node.Local.Checksum,
                LocalModified = node.Local.Modified,
                LocalCreated = node.Local.Created
            };
        }
    }
}

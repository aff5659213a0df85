/*
 * Maps the synced_node table, one row per cloud node key, pairing the cloud node's key, parent,
 * revision and name with the local file's name, index node, volume, checksum and times.
 */
using LinqToDB.Mapping;
using System;

namespace Synchronizer.Storage.Data
{
    [Table(Name = "synced_node")]
    public class DbSyncedNode
    {
        [Column(Name = "CloudNodeKey"), PrimaryKey]
        public string CloudNodeKey { get; set; }

        [Column(Name = "CloudParentNodeKey")]
        public string CloudParentNodeKey { get; set; }

        [Column(Name = "CloudHeadRevision")]
        public string CloudHeadRevision { get; set; }

        /// <summary>
        /// Nullable, so a node may have no recorded cloud write timestamp.
        /// </summary>
        [Column(Name = "CloudWriteOperationTimestamp")]
        public long? CloudWriteOperationTimestamp { get; set; }

        /// <summary>
        /// Local and cloud names are separate required columns, so one node can carry a different
        /// name on each side.
        /// </summary>
        [Column(Name = "LocalName"), NotNull]
        public string LocalName { get; set; }

        [Column(Name = "CloudName"), NotNull]
        public string CloudName { get; set; }

        [Column(Name = "IsDirectory"), NotNull]
        public bool IsDirectory { get; set; }

        [Column(Name = "Size"), NotNull]
        public long Size { get; set; }

        [Column(Name = "ContentType")]
        public string ContentType { get; set; }

        [Column(Name = "LocalIndexNode")]
        public long LocalIndexNode { get; set; }

        [Column(Name = "LocalVolume")]
        public uint LocalVolume { get; set; }

        [Column(Name = "LocalChecksum")]
        public string LocalChecksum { get; set; }

        [Column(Name = "LocalModified")]
        public DateTime LocalModified { get; set; }

        [Column(Name = "LocalCreated")]
        public DateTime LocalCreated { get; set; }
    }
}

/*
 * Maps pending_local_node: one row per local relative path with a reason, required access and an
 * optional synced cloud key.
 */
using LinqToDB.Mapping;
using Synchronizer.Storage.Enumerations;

namespace Synchronizer.Storage.Data
{
    [Table(Name = "pending_local_node")]
    public class PendingLocalNode : PendingNodeBase
    {
        [Column(Name = "LocalRelativePath"), PrimaryKey]
        public string LocalRelativePath { get; set; }

        [Column(Name = "LocalIndexNode"), Nullable]
        public long? LocalIndexNodeInDb { get; set; }

        /// <summary>
        /// Unmapped ulong view of LocalIndexNodeInDb; the unchecked cast keeps all 64 bits, so 2^63
        /// is stored as long.MinValue and read back intact.
        /// </summary>
        public ulong? LocalIndexNode
        {
            get => (ulong?)LocalIndexNodeInDb;
            set => LocalIndexNodeInDb = (long?)value;
        }

        [Column(Name = "Reason")]
        public PendingLocalReason Reason { get; set; }

        [Column(Name = "OnlyReadAccessRequired")]
        public bool OnlyReadAccessRequired { get; set; }

        [Column(Name = "AccessRequired")]
        public PendingLocalAccess AccessRequired { get; set; }

        [Column(Name = "SyncedCloudKey"), Nullable]
        public string SyncedCloudKey { get; set; }
    }
}

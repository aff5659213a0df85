/*
 * Maps pending_cloud_node: one row per cloud node key with a reason, optional size and optional
 * inaccessible local path, plus the inherited name and resolved flag.
 */
using LinqToDB.Mapping;
using Synchronizer.Storage.Enumerations;

namespace Synchronizer.Storage.Data
{
    [Table(Name = "pending_cloud_node")]
    public class PendingCloudNode : PendingNodeBase
    {
        [Column(Name = "CloudNodeKey"), PrimaryKey]
        public string CloudNodeKey { get; set; }

        [Column(Name = "Reason")]
        public PendingCloudReason Reason { get; set; }

        [Column(Name = "NotAccessibleLocalRelativePath"), Nullable]
        public string NotAccessibleLocalRelativePath { get; set; }

        [Column(Name = "Size")]
        public long? Size { get; set; }
    }
}

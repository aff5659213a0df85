/*
 * Pairs the cloud and local nodes of one synchronized item. The constructor requires both and
 * rejects null for either.
 */
namespace Synchronizer.Common
{
    using System;

    public class SyncedNode : INode
    {
        public SyncedNode(CloudNode cloud, LocalNode local)
        {
            this.Cloud = cloud ?? throw new ArgumentNullException(nameof(cloud));
            this.Local = local ?? throw new ArgumentNullException(nameof(local));
        }

        public CloudNode Cloud { get; }

        public LocalNode Local { get; }

        /// <summary>
        /// The constructor rejects a null cloud node, so the directory flag is read from the cloud
        /// node.
        /// </summary>
        public bool IsDirectory => this.Cloud?.IsDirectory ?? this.Local.IsDirectory;

        public override string ToString()
        {
            return string.Format("Local name: {0}, Cloud name: {1}, Directory: {2}", this.Local.Name, this.Cloud.Name, this.IsDirectory);
        }
    }
}

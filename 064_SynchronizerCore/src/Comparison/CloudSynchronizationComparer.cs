/*
 * Compares cloud nodes keyed by Key with ParentKey as the parent. A content change means the size
 * or checksum differs. A metadata change means the key, the content type or the head revision
 * differs. No special cases apply, so kind changes reach the base TypeChange result.
 */
using Synchronizer.Common;

namespace Synchronizer.Core.Comparison
{
    public class CloudSynchronizationComparer : BaseSynchronizationComparer<CloudNode, string>,
        ICloudSynchronizationComparer
    {
        protected override string GetKey(CloudNode node)
        {
            return node.Key;
        }

        protected override string GetParentKey(CloudNode node)
        {
            return node.ParentKey;
        }

        protected override bool IsNodeContentUpdated(CloudNode oldState, CloudNode newState)
        {
            return oldState.Size != newState.Size ||
                   oldState.Checksum != newState.Checksum;
        }

        protected override bool IsNodeMetadataChanged(CloudNode oldState, CloudNode newState)
        {
            var oldKey = oldState.Key;
            var newKey = newState.Key;
            // Keys differ only for path matches, so an item replaced at the same path with
            // identical content reports MetadataChange rather than None.
            return oldKey != newKey ||
                   oldState.ContentType != newState.ContentType ||
                   oldState.HeadRevision != newState.HeadRevision;
        }

        protected override bool TryHandleSpecialCases(CloudNode currentNew, CloudNode currentOld, out NodeState<CloudNode> nodeState)
        {
            nodeState = null;
            return false;
        }
    }
}

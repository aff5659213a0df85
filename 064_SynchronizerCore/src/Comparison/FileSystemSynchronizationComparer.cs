/*
 * Compares local nodes keyed by index node. A missing parent index is treated as 0. Only files can
 * have content changes, detected by size or modified time. The special-case hook turns a
 * file/directory swap into New before the base comparer's other checks run.
 */
using Synchronizer.Common;

namespace Synchronizer.Core.Comparison
{
    public class FileSystemSynchronizationComparer :
        BaseSynchronizationComparer<LocalNode, ulong>,
        IFileSystemSynchronizationComparer
    {
        protected override ulong GetKey(LocalNode node)
        {
            return node.IndexNode;
        }

        protected override ulong GetParentKey(LocalNode node)
        {
            // Nodes without a parent index all get 0, so two such nodes count as having the same
            // parent.
            return node.ParentIndexNode == null ? 0 : node.ParentIndexNode.Value;
        }

        protected override bool IsNodeContentUpdated(LocalNode oldState, LocalNode newState)
        {
            // Directories never report content changes; for a file, a differing Modified alone
            // marks it updated at first.
            var isUpdated = !newState.IsDirectory &&
                            (oldState.Size != newState.Size || oldState.Modified != newState.Modified);

            // Example: Modified differs, size is 10 on both sides, and both sides carry the same
            // non-null checksum, so the node is not updated. It then falls to the metadata check,
            // where the differing Modified gives MetadataChange.
            if (isUpdated &&
                newState.Checksum != null &&
                newState.Checksum == oldState.Checksum &&
                newState.Size == oldState.Size)
            {
                isUpdated = false;
            }

            return isUpdated;
        }

        protected override bool IsNodeMetadataChanged(LocalNode oldState, LocalNode newState)
        {
            var hasChanges =
                oldState.IndexNode != newState.IndexNode ||
                oldState.Volume != newState.Volume ||
                oldState.Modified != newState.Modified ||
                oldState.ParentIndexNode != newState.ParentIndexNode ||
                oldState.ParentVolume != newState.ParentVolume;
            return hasChanges;
        }

        protected override bool TryHandleSpecialCases(LocalNode oldState, LocalNode newState, out NodeState<LocalNode> nodeState)
        {
            nodeState = default;

            // special case or old node was directory and new one is file or vice versa
            if (oldState.IsDirectory != newState.IsDirectory)
            {
                nodeState = new NodeState<LocalNode>(NodeChangeType.New, oldState);
                return true;
            }
            
            return false;
        }
    }
}

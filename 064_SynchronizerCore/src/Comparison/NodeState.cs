/*
 * The comparison result for one node: its change type plus the matched stored node, which is null
 * for an unmatched New. The three flags are plain settable properties that the constructor leaves
 * false.
 */
using Synchronizer.Common;
using Synchronizer.Core.Synchronization;

namespace Synchronizer.Core.Comparison
{
    public class NodeState<T> where T : BaseNode
    {
        public NodeState(NodeChangeType changeType, T baseNode)
        {
            ChangeType = changeType;
            BaseNode = baseNode;
        }
        public NodeChangeType ChangeType { get; set; }

        public T BaseNode { get; set; }

        /// <summary>
        /// Null when there is no base node.
        /// </summary>
        public string BaseCloudRelativePath => BaseNode?.CloudRelativePath;

        public bool IsRenamed => ChangeType.IsOneOf(NodeChangeType.Rename, NodeChangeType.RenameAndContentChange);

        public bool ChildChanged { get; set; }

        public bool IsParentNameChanged { get; set; }

        public bool IsLocalAndCloudRenamedToSamePath { get; set; }
    }

}

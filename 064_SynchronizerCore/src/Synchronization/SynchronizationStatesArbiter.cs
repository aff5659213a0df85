using Synchronizer.Common;
using Synchronizer.Common.Extensions;
using Synchronizer.Core.Comparison;
using Synchronizer.Core.Exceptions;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Synchronizer.Core.Synchronization
{
    /// <summary>
    /// Decides a change type for every node on both sides by matching each node with its
    /// counterpart on the opposite side, by previous path first and then by current path.
    /// </summary>
    public class SynchronizationStatesArbiter
    {
        public void Arbitrate(SynchronizationSet<LocalNode> localSynchronizationSet, SynchronizationSet<CloudNode> cloudSynchronizationSet, CancellationToken token)
        {
            // The local pass runs first and may already rewrite cloud states (for example to
            // MetadataChange or New), so the cloud pass sees those results; swapping the calls
            // changes the outcome.
            Arbitrate(localSynchronizationSet, cloudSynchronizationSet, isLocal: true, token);
            Arbitrate(cloudSynchronizationSet, localSynchronizationSet, isLocal: false, token);
        }




        /// <summary>
        /// When an element is added in the previous arbiter,
        /// all of the new elements will be located after the new element node, 
        /// so all of deleted/renamed children elements will be processed before 
        /// the parent is processed
        /// if the parent of the currentNode was marked as a new node
        /// the current node will be added as a new node as well and 
        /// a MetadataChange will be done afterwards during the opposite
        /// side's arbiter
        /// </summary>
        /// <typeparam name="TLeft"></typeparam>
        /// <param name="leftSynchronizationSet"></param>
        /// <param name="currentNode"></param>
        /// <param name="currentState"></param>
        private static void RecreateIfParentRecreated<TLeft>(SynchronizationSet<TLeft> leftSynchronizationSet, TLeft currentNode, NodeState<TLeft> currentState)
            where TLeft : BaseNode
        {
            var parentPath = PathExtensions.GetDirectoryName(currentNode.CloudRelativePath);
            if (!string.IsNullOrEmpty(parentPath))
            {
                var parentNode = leftSynchronizationSet.GetAtPath(parentPath);

                if (parentNode != null && leftSynchronizationSet.NodeStates[parentNode]?.ChangeType == NodeChangeType.New)
                {
                    // assume that parent was (re)created after delete operation
                    currentState.ChangeType = NodeChangeType.New;
                    // MetadataChange will be done later during the opposite side's arbiter
                }
            }
        }

        /// <summary>
        /// Marks every descendant of a conflicting local directory, walking Nodes once, so it
        /// relies on parents being listed before their children; a child listed before its parent
        /// would be missed.
        /// </summary>
        private static void SetChildrenParentNameChanged(
            SynchronizationSet<LocalNode> synchronizationSet,
            ulong parentIndex)
        {
            var parentsWithChangedNames = new HashSet<ulong> { parentIndex };
            foreach (var node in synchronizationSet.Nodes)
            {
                var hasParent = node.ParentIndexNode != null;
                if (hasParent && parentsWithChangedNames.Contains(node.ParentIndexNode.Value))
                {
                    synchronizationSet.NodeStates[node].IsParentNameChanged = true;
                    if (node.IsDirectory)
                    {
                        // Directories join the set so that their own children are marked later in
                        // the same pass.
                        parentsWithChangedNames.Add(node.IndexNode);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the ChangeType of left nodes, and sometimes of their matched right nodes, in
        /// place, in the order of Nodes.
        /// </summary>
        private void Arbitrate<TLeft, TRight>(SynchronizationSet<TLeft> leftSynchronizationSet, SynchronizationSet<TRight> rightSynchronizationSet, bool isLocal, CancellationToken token)
            where TLeft : BaseNode
            where TRight : BaseNode
        {
            foreach (var leftNode in leftSynchronizationSet.Nodes)
            {
                token.ThrowIfCancellationRequested();

                var leftNodeRenameToRightSide = false;
                bool checkIfModifiedRenameConflict = false;
                // Null when the node has no entry in NodeStates, but SynchronizationSet throws on
                // construction in that case, so every listed node has a state here.
                NodeState<TLeft> currentState = leftNode.GetState(leftSynchronizationSet.NodeStates);
                if (currentState.IsLocalAndCloudRenamedToSamePath)
                {
                    // Already settled from the other side's pass, where both states were set
                    // together.
                    continue;
                }

                // we need to account for the case where
                // in cloud `\foo -> \bar -> \foo-original`
                // in local `\bar -> \foo -> \bar-original`
                // in this case, the renamed from check on both sides will return null for GetAtRenamedFromPath
                // so we need to check for the move to path `\foo` for both sides
                string baseCloudRelativePath = currentState.BaseCloudRelativePath;
                // Also looks up the same path with the directory suffix switched, so a file that
                // became a folder (or the reverse) still matches.
                string switchedTypeCloudRelativePath = baseCloudRelativePath == null ? null : PathExtensions.SwitchTypeOfSuffixedRelativePath(baseCloudRelativePath, leftNode.IsDirectory);
                NodeState<TRight> otherState = null;
                TRight matchPathNodeFromOtherSet;
                if (baseCloudRelativePath != null)
                {
                    // matches node for which path has changed, does not match nodes that still reside on the previous path
                    TRight renamedFromOtherSide = rightSynchronizationSet.GetAtRenamedFromPath(baseCloudRelativePath);
                    // A node renamed away from the base path on the other side is preferred over
                    // whatever now sits at that path.
                    if (renamedFromOtherSide == null)
                    {
                        renamedFromOtherSide = rightSynchronizationSet.GetAtRenamedFromPath(switchedTypeCloudRelativePath);
                    }
                    matchPathNodeFromOtherSet = renamedFromOtherSide;

                    if (matchPathNodeFromOtherSet == null)
                    {
                        var nodeOnPreviousPath = rightSynchronizationSet.GetAtPath(baseCloudRelativePath);
                        if (nodeOnPreviousPath == null)
                        {
                            nodeOnPreviousPath = rightSynchronizationSet.GetAtPath(switchedTypeCloudRelativePath);
                        }
                        matchPathNodeFromOtherSet = nodeOnPreviousPath;
                        if (matchPathNodeFromOtherSet != null)
                        {
                            otherState = matchPathNodeFromOtherSet.GetState(rightSynchronizationSet.NodeStates);
                            // work around download rename operation bug
                            if (otherState.IsRenamed)
                            {
                                if (isLocal)
                                {
                                    // Only the local pass remembers this, so a later unmatched
                                    // local node with real changes becomes LocalConflict instead
                                    // of being recreated.
                                    leftNodeRenameToRightSide = true;
                                }
                                // rightNode rename still in progress - no match.
                                matchPathNodeFromOtherSet = null;
                                otherState = null;
                            }
                        }
                    }
                }
                else
                {
                    // A node without a base path has no history, so it can only be matched by its
                    // current path.
                    string switchedTypeLeftCurrentPath = PathExtensions.SwitchTypeOfSuffixedRelativePath(leftNode.CloudRelativePath, leftNode.IsDirectory);
                    var node = rightSynchronizationSet.GetAtPath(leftNode.CloudRelativePath);
                    if (node == null)
                    {
                        node = rightSynchronizationSet.GetAtPath(switchedTypeLeftCurrentPath);
                    }
                    matchPathNodeFromOtherSet = node;
                }

                if (matchPathNodeFromOtherSet != null && otherState == null)
                {
                    otherState = matchPathNodeFromOtherSet.GetState(rightSynchronizationSet.NodeStates);
                }

                // Both sides renamed the same item; HandleLocalMatchedNode is told so through
                // checkIfModifiedRenameConflict.
                if (currentState.IsRenamed && otherState?.IsRenamed == true)
                {
                    checkIfModifiedRenameConflict = true;
                    // Same destination on both sides: the pair is resolved here for both states
                    // and skipped later through IsLocalAndCloudRenamedToSamePath.
                    if (string.Equals(leftNode.CloudRelativePath, matchPathNodeFromOtherSet.CloudRelativePath))
                    {
                        currentState.IsLocalAndCloudRenamedToSamePath = true;
                        otherState.IsLocalAndCloudRenamedToSamePath = true;

                        // condition ||(currentState.ChangeType == NodeChangeType.Rename && otherState.ChangeType == NodeChangeType.Rename)
                        // happens only for isDirectory and symlinks
                        if (currentState.ChangeType == NodeChangeType.Rename && otherState.ChangeType == NodeChangeType.Rename)
                        {
                            currentState.ChangeType = NodeChangeType.MetadataChange;
                            otherState.ChangeType = NodeChangeType.MetadataChange;
                        }
                        else if (currentState.ChangeType != otherState.ChangeType)
                        {
                            // Exactly one side also changed content, so that side's content wins
                            // and the other side only needs metadata.
                            if (currentState.ChangeType == NodeChangeType.RenameAndContentChange)
                            {
                                currentState.ChangeType = NodeChangeType.ContentChange;
                                otherState.ChangeType = NodeChangeType.MetadataChange;
                            }
                            else
                            {
                                currentState.ChangeType = NodeChangeType.MetadataChange;
                                otherState.ChangeType = NodeChangeType.ContentChange;
                            }
                        }
                        else
                        {
                            if (IsContentEqual(leftNode, matchPathNodeFromOtherSet))
                            {
                                currentState.ChangeType = NodeChangeType.MetadataChange;
                                otherState.ChangeType = NodeChangeType.MetadataChange;
                            }
                            else
                            {
                                currentState.ChangeType = NodeChangeType.LocalConflict;
                                otherState.ChangeType = NodeChangeType.ContentChange;
                            }
                        }

                        continue;
                    }
                }

                // No counterpart on the other side: the item was removed or moved away there.
                if (matchPathNodeFromOtherSet == null)
                {
                    if (leftNodeRenameToRightSide && !currentState.ChangeType.IsOneOf(NodeChangeType.None, NodeChangeType.MetadataChange))
                    {
                        currentState.ChangeType = NodeChangeType.LocalConflict;
                    }
                    else if (currentState.ChangeType.IsOneOf(NodeChangeType.Rename, NodeChangeType.RenameAndContentChange))
                    {
                        var pathConflict = GetPathConflict(rightSynchronizationSet, leftNode, default(TRight));
                        // Non-short-circuit & is used, but both operands are plain bools so the
                        // result is the same as &&; a path conflict only counts in the local pass.
                        if (pathConflict != null & isLocal)
                        {
                            currentState.ChangeType = NodeChangeType.LocalConflict;
                        }
                        else
                        {
                            currentState.ChangeType = NodeChangeType.Recreated;
                        }
                    }
                    // Runs after the block above, so a Rename turned into Recreated is not touched
                    // again here.
                    if (currentState.ChangeType.IsOneOf(NodeChangeType.ContentChange, NodeChangeType.TypeChange))
                    {
                        currentState.ChangeType = NodeChangeType.Recreated;
                    }
                    else if (currentState.ChangeType.IsOneOf(NodeChangeType.None, NodeChangeType.MetadataChange))
                    {
                        // An unchanged node with no counterpart is deleted, unless a child
                        // changed, in which case it is kept as a Rename so the children have a
                        // parent.
                        currentState.ChangeType = currentState.ChildChanged ? NodeChangeType.Rename : NodeChangeType.Deleted;
                    }
                }
                else
                {
                    if (isLocal)
                    {
                        HandleLocalMatchedNode(rightSynchronizationSet, currentState, otherState, leftNode, matchPathNodeFromOtherSet, checkIfModifiedRenameConflict);
                    }

                    if (currentState.ChangeType == NodeChangeType.MetadataChange
                        && leftSynchronizationSet.GetAtRenamedFromPath(leftNode.CloudRelativePath) != null)
                    {
                        // this is the case when there is a file with name Test.txt, and another node is moved to Test.txt
                        // the arbiter is run on the original node (Test.txt)
                        // for this node, GetAtPath will find the original node of the moved node, as they both have the same path
                        // for this reason, the nodes will be marked as MetadataChange, and the move will not be done on the client
                        // marking it as New forces a file upload with timestamps
                        currentState.ChangeType = NodeChangeType.New;
                    }
                }

                // Any real change makes every ancestor directory ChildChanged, and turns a Deleted
                // ancestor back into Recreated.
                if (!currentState.ChangeType.IsOneOf(
                    NodeChangeType.None, NodeChangeType.MetadataChange, NodeChangeType.Deleted))
                {
                    UpdateParentsChildModified(leftNode, leftSynchronizationSet);
                }

                if (isLocal &&
                    leftNode.IsDirectory &&
                    currentState.ChangeType.IsOneOf(NodeChangeType.LocalConflict, NodeChangeType.LocalRenameConflict))
                {
                    var renameParentsLocalNode = leftNode as LocalNode;

                    if (!(leftSynchronizationSet is SynchronizationSet<LocalNode> localSet))
                    {
                        // Reached only if isLocal is passed with a non-local set.
                        throw new ArbitrationException("Unexpected arbiter state");
                    }

                    SetChildrenParentNameChanged(localSet, renameParentsLocalNode.IndexNode);
                }
            }
        }

        /// <summary>
        /// Equal when both are directories or files of the same size and checksum; for two
        /// directories size and checksum decide.
        /// </summary>
        private bool IsContentEqual<TLeft, TRight>(TLeft currentNode, TRight otherNode)
            where TLeft : BaseNode
            where TRight : BaseNode
        {
            return currentNode.IsDirectory == otherNode.IsDirectory
                && currentNode.Size == otherNode.Size
                && currentNode.Checksum == otherNode.Checksum;
        }

        /// <summary>
        /// Runs only in the local pass, so it owns resolving both states of a matched pair;
        /// otherNode is never null here.
        /// </summary>
        private void HandleLocalMatchedNode<TLeft, TRight>(SynchronizationSet<TRight> rightSynchronizationSet, NodeState<TLeft> currentState, NodeState<TRight> otherState, TLeft currentNode, TRight otherNode, bool areBothRenamed)
            where TLeft : BaseNode
            where TRight : BaseNode

        {
            switch (currentState.ChangeType)
            {
                case NodeChangeType.New:
                case NodeChangeType.ContentChange:
                    // Both sides created or changed the same path: identical content or two
                    // folders only need metadata merged, otherwise the local copy becomes a
                    // conflict.
                    if (otherState.ChangeType.IsOneOf(NodeChangeType.New, NodeChangeType.ContentChange))
                    {
                        if (currentNode.IsDirectory && otherNode.IsDirectory)
                        {
                            currentState.ChangeType = NodeChangeType.MetadataChange;
                            otherState.ChangeType = NodeChangeType.MetadataChange;
                        }
                        else if (IsContentEqual(currentNode, otherNode))
                        {
                            currentState.ChangeType = NodeChangeType.MetadataChange;
                            otherState.ChangeType = NodeChangeType.MetadataChange;
                        }
                        else
                        {
                            currentState.ChangeType = NodeChangeType.LocalConflict;
                            //otherState already New or ContentChange
                        }
                        return;
                    }

                    if (otherState.ChangeType.IsOneOf(NodeChangeType.RenameAndContentChange))
                    {
                        // Other side moved away and changed content, so both are treated as new
                        // items.
                        currentState.ChangeType = NodeChangeType.New;
                        otherState.ChangeType = NodeChangeType.New;
                    }

                    if (otherState.ChangeType.IsOneOf(NodeChangeType.TypeChange))
                    {
                        currentState.ChangeType = NodeChangeType.LocalConflict;
                    }

                    if (otherState.ChangeType.IsOneOf(NodeChangeType.Rename) && currentState.ChangeType == NodeChangeType.New)
                    {
                        // if we have a local new change and a cloud rename of the an item replacing the new item
                        currentState.ChangeType = NodeChangeType.LocalConflict;
                    }

                    break;
                case NodeChangeType.Rename:
                    if (otherState.ChangeType.IsOneOf(NodeChangeType.New, NodeChangeType.Rename, NodeChangeType.RenameAndContentChange, NodeChangeType.TypeChange))
                    {
                        // Both sides renamed the same item to different paths, or the other side
                        // put something new at this path.
                        currentState.ChangeType = areBothRenamed ? NodeChangeType.LocalRenameConflict : NodeChangeType.RenameConflict;
                    }

                    if (areBothRenamed)
                    {
                        break;
                    }

                    // Skipped for double renames, since that case is decided by the code above.
                    var pathConflict = GetPathConflict(rightSynchronizationSet, currentNode, otherNode);
                    var pathConflictState = pathConflict == null ? null : rightSynchronizationSet.NodeStates[pathConflict];
                    if (pathConflictState?.ChangeType.IsOneOf(NodeChangeType.New, NodeChangeType.Rename, NodeChangeType.RenameAndContentChange, NodeChangeType.TypeChange) == true)
                    {
                        // cloud `\foo -> \bar -> \foo-original`
                        // local `\bar -> \foo -> \bar-original`
                        currentState.ChangeType = NodeChangeType.LocalRenameConflict;
                    }
                    break;
                case NodeChangeType.RenameAndContentChange:
                    if (!areBothRenamed)
                    {
                        var pathConflict1 = GetPathConflict(rightSynchronizationSet, currentNode, otherNode);
                        if (pathConflict1 != null && rightSynchronizationSet.NodeStates[pathConflict1].ChangeType.IsOneOf(NodeChangeType.New, NodeChangeType.Rename, NodeChangeType.RenameAndContentChange, NodeChangeType.TypeChange))
                        {
                            currentState.ChangeType = NodeChangeType.LocalConflict;
                            break;
                        }
                    }

                    if (otherState.ChangeType.IsOneOf(NodeChangeType.New, NodeChangeType.ContentChange, NodeChangeType.TypeChange))
                    {
                        currentState.ChangeType = NodeChangeType.New;
                        otherState.ChangeType = NodeChangeType.New;
                    }
                    else if (otherState.ChangeType == NodeChangeType.RenameAndContentChange)
                    {
                        var pathConflict2 = GetPathConflict(rightSynchronizationSet, currentNode, otherNode);

                        // Both renamed and changed content: the local item is renamed unless its
                        // new path is taken on the cloud side.
                        currentState.ChangeType = pathConflict2 != null ? NodeChangeType.LocalConflict : NodeChangeType.Rename;
                        // will be 2nd cloud operation
                        otherState.ChangeType = NodeChangeType.New;
                    }
                    else if (otherState.ChangeType == NodeChangeType.Rename)
                    {
                        // Local content change wins over a pure cloud rename, and the local rename
                        // is undone.
                        currentState.ChangeType = NodeChangeType.LocalCancelRenameAndContentChange;
                    }
                    break;
                case NodeChangeType.TypeChange:
                    // marked if current node was type changed during the download

                    if (otherState.ChangeType.IsOneOf(NodeChangeType.New, NodeChangeType.ContentChange, NodeChangeType.RenameAndContentChange))
                    {
                        currentState.ChangeType = NodeChangeType.LocalConflict;
                    }
                    else if (otherState.ChangeType.IsOneOf(NodeChangeType.TypeChange))
                    {
                        // Both became directories: nothing conflicts; two files also differ in
                        // content, so they conflict, while a folder against a file keeps
                        // TypeChange.
                        if (currentNode.IsDirectory && otherNode.IsDirectory)
                        {
                            // we have file -> delete folder -> create folder -> save stream to file at path
                            // we don't want to issue a conflict here
                            currentState.ChangeType = NodeChangeType.MetadataChange;
                            otherState.ChangeType = NodeChangeType.MetadataChange;
                        }
                        else if (currentNode.IsDirectory == otherNode.IsDirectory)
                        {
                            // the same item was changed twice, resulting in conflict
                            currentState.ChangeType = NodeChangeType.LocalConflict;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Walks up from the node to the root, one directory level per iteration; GetDirectoryName
        /// returning empty ends the loop.
        /// </summary>
        private void UpdateParentsChildModified<TLeft>(TLeft currentNode, SynchronizationSet<TLeft> leftSynchronizationSet)
            where TLeft : BaseNode
        {
            var parentRelativePath = PathExtensions.GetDirectoryName(currentNode.CloudRelativePath);
            while (!string.IsNullOrEmpty(parentRelativePath))
            {
                // try getting the parent using directory path
                var parentNode = leftSynchronizationSet.GetAtPath(parentRelativePath);
                // Assumes every ancestor path is present in the set; a missing parent gives null
                // here and throws.
                if (parentNode.IsDirectory)
                {
                    var parentNodeState = leftSynchronizationSet.NodeStates[parentNode];
                    parentNodeState.ChildChanged = true;

                    if (parentNodeState.ChangeType == NodeChangeType.Deleted)
                    {
                        parentNodeState.ChangeType = NodeChangeType.Recreated;
                    }
                }

                // The directory suffix is removed first, otherwise GetDirectoryName would return
                // the same folder again and the loop would not climb.
                var parentRelativePathNoDirSuffix = PathExtensions.CleanDirSuffix(parentRelativePath);
                parentRelativePath = PathExtensions.GetDirectoryName(parentRelativePathNoDirSuffix);
            }
        }

        /// <summary>
        /// This method finds out if currentNode handled path will conflict with a node on path on the opposite SynchronizationSet
        /// </summary>
        /// <typeparam name="TLeft"></typeparam>
        /// <typeparam name="TRight"></typeparam>
        /// <param name="rightSynchronizationSet"></param>
        /// <param name="currentNode"></param>
        /// <param name="otherNode"></param>
        /// <returns></returns>
        private TRight GetPathConflict<TLeft, TRight>(SynchronizationSet<TRight> rightSynchronizationSet, TLeft currentNode, TRight otherNode)
            where TLeft : BaseNode
            where TRight : BaseNode
        {
            // Checks both the plain and the type-switched form of the node's current path on the
            // other side.
            var switchedCloudRelativePath = PathExtensions.SwitchTypeOfSuffixedRelativePath(currentNode.CloudRelativePath, currentNode.IsDirectory);
            // try switching directory state
            var nodeOnCurrentNodePath = rightSynchronizationSet.GetAtPath(currentNode.CloudRelativePath);
            if (nodeOnCurrentNodePath == null)
            {
                nodeOnCurrentNodePath = rightSynchronizationSet.GetAtPath(switchedCloudRelativePath);
            }
            var conflictedNode = nodeOnCurrentNodePath;

            // if there is no node on the path, the path obviously will not conflict
            // if there is the same node on the path, there will not be a conflict either
            if (conflictedNode == null || object.ReferenceEquals(conflictedNode, otherNode))
            {
                return null;
            }
            return conflictedNode;
        }
    }
}

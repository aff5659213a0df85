/*
 * Turns the detected local and cloud changes of one synchronization run into ordered batches of
 * sync commands, and updates the synced-node and pending-node repositories along the way.
 * GenerateOrderedCommandsSequences first drops pending cloud records for unchanged cloud nodes,
 * then walks the local set and after it the cloud set, choosing commands per change type and
 * sorting them into separate lists. A CommandsGenerationContext created per call carries state
 * from the local pass to the cloud pass: keys of local file conflicts, base-less local nodes keyed
 * by path, temp-renamed paths and delayed rename commands. Metadata-only changes are written
 * straight to the synced repository instead of becoming commands, and unresolved pending records
 * hold back uploads, downloads or whole nodes. The lists are then emitted as a fixed series of
 * named batches, with only the two transfer batches marked parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using QuareFen.Core.Contracts.Interfaces;
using Synchronizer.Common;
using Synchronizer.Common.Extensions;
using Synchronizer.Core.Comparison;
using Synchronizer.Core.Data;
using Synchronizer.Core.Exceptions;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;

namespace Synchronizer.Core.Synchronization
{
    /// <summary>
    /// Keeps only its injected dependencies; everything specific to one run lives in the context
    /// and lists created inside GenerateOrderedCommandsSequences.
    /// </summary>
    public class SynchronizationCommandsGenerator
    {
        private readonly ICommandsFactory commandsFactory;
        private readonly ISyncUser syncUser;
        /// <summary>
        /// Synced records pair a local item with its cloud item; this class reads them to find
        /// items already occupying target paths and writes metadata changes back into them.
        /// </summary>
        private readonly ISyncedNodeRepository syncedNodeRepository;
        /// <summary>
        /// Pending records mark local paths or cloud keys whose transfer was held back; while
        /// unresolved they suppress the matching node, upload or download, and this class deletes
        /// records that no longer apply.
        /// </summary>
        private readonly IPendingNodeRepository pendingNodeRepository;
        private readonly IFileSystemFacade fileSystemFacade;
        private readonly ILogger logger;

        public SynchronizationCommandsGenerator(ICommandsFactory commandsFactory, ISyncedNodeRepository syncedNodeRepository, IFileSystemFacade fileSystemFacade, IPendingNodeRepository pendingNodeRepository, ISyncUser syncUser, ILogger logger)
        {
            this.commandsFactory = commandsFactory;
            this.syncedNodeRepository = syncedNodeRepository;
            this.fileSystemFacade = fileSystemFacade;
            this.pendingNodeRepository = pendingNodeRepository;
            this.syncUser = syncUser;
            this.logger = logger;
        }

        /// <summary>
        /// Returns the batches in execution order. usedBaseNodes receives every non-null base node
        /// met in either set, so the caller can tell which stored nodes were matched this run. The
        /// token is checked once per node in each pass, so cancellation can leave repository
        /// changes from the nodes already processed.
        /// </summary>
        public IReadOnlyList<CommandsSequence> GenerateOrderedCommandsSequences(SynchronizationSet<LocalNode> localSynchronizationSet, SynchronizationSet<CloudNode> cloudSynchronizationSet, Dictionary<string, CloudNode> storedCloudNodesPathMap, out HashSet<BaseNode> usedBaseNodes, CancellationToken ct)
        {
            var commandsSequences = new List<CommandsSequence>();

            var context = new CommandsGenerationContext();
            usedBaseNodes = new HashSet<BaseNode>();

            // Must run before CreateCommandsForCloudNodes reads all pending cloud records, so the
            // records dropped here are gone before that read.
            RemoveCloudPendingNodesForNotChangedCloudNodes(cloudSynchronizationSet, ct);
            // The local pass has to run first because the cloud pass reads what it leaves in the
            // context: LocalConflictKeys decides whether a cloud RenameAndContentChange also
            // renames, and NodesOnSamePaths lets UpdateCloudNodesMetadata pair new cloud nodes
            // with local ones at the same path.
            var localCommands = CreateCommandsForLocalNodes(localSynchronizationSet, storedCloudNodesPathMap, usedBaseNodes, context, ct);

            // Re-keys the stored cloud nodes by cloud key instead of path so the cloud pass can
            // compare write timestamps per key; ToDictionary throws if two stored nodes share a
            // key.
            var storedCloudNodes = storedCloudNodesPathMap.Values.ToDictionary(x => x.Key);
            var cloudCommands = CreateCommandsForCloudNodes(cloudSynchronizationSet, usedBaseNodes, storedCloudNodes, context, ct);

            // Batches run in the order added: file deletions from both sides, local tree changes,
            // early uploads, parallel uploads, cloud tree changes, parallel downloads, directory
            // deletions from both sides, and finally the delayed renames.
            AddCommandsSequence(commandsSequences, localCommands.DeleteFileCommands, false, "Local DeleteFile commands");

            AddCommandsSequence(commandsSequences, cloudCommands.DeleteFileCommands, false, "Cloud DeleteFile commands");

            AddCommandsSequence(commandsSequences, localCommands.TreeAffectingCommands, false, "Local TreeAffecting commands");

            AddCommandsSequence(commandsSequences, localCommands.EarlyFileTransferCommands, false, "Local early Upload (CancelRenameAndContentChange) commands");

            AddCommandsSequence(commandsSequences, localCommands.ParallelCommands, true, "Local parallel Upload commands");

            AddCommandsSequence(commandsSequences, cloudCommands.TreeAffectingCommands, false, "Cloud TreeAffecting commands");

            AddCommandsSequence(commandsSequences, cloudCommands.ParallelCommands, true, "Cloud parallel Download commands");

            // Directory deletions come after every transfer and tree change; TypeChange
            // file-for-directory replacements are queued in these lists too, so their delete and
            // their upload or download run in this late phase.
            AddCommandsSequence(commandsSequences, localCommands.DeleteDirectoryCommands, false, "Local DeleteDirectory commands");

            AddCommandsSequence(commandsSequences, cloudCommands.DeleteDirectoryCommands, false, "Cloud DeleteDirectory commands");

            // Delayed renames run last, after the directory creations, moves and renames that were
            // told to use temporary names in earlier batches.
            AddCommandsSequence(commandsSequences, context.DelayedRenameCommands, false, "Restore temporary renamed nodes because of swapped/conflicted paths commands");

            return commandsSequences;
        }

        private static void AddCommandsSequence(ICollection<CommandsSequence> sequences, ICollection<ISyncCommand> commands, bool isParallel, string name)
        {
            // Skips empty lists, so the result never holds an empty sequence.
            if (commands.Any())
            {
                var sequence = new CommandsSequence(commands, isParallel, name);
                sequences.Add(sequence);
            }
        }

        private static void AddCommandsSequence(ICollection<CommandsSequence> sequences, ICollection<IFileTransferCommand> commands, bool isParallel, string name)
        {
            // ICollection<T> is not covariant, so the transfer commands are copied into a new
            // List<ISyncCommand> before being wrapped.
            if (commands.Any())
            {
                var sequence = new CommandsSequence(new List<ISyncCommand>(commands), isParallel, name);
                sequences.Add(sequence);
            }
        }

        private static void SortFileTransferCommandsBySize(List<IFileTransferCommand> fileTransferCommands)
        {
            // Sorts ascending by Size so smaller transfers are queued first, e.g. sizes 500, 10,
            // 200 become 10, 200, 500; List.Sort is not stable, so equal sizes have no defined
            // order. Callers sort only ParallelCommands.
            fileTransferCommands.Sort((a, b) => a.Size.CompareTo(b.Size));
        }

        private static void AddBaseNodeToSet<T>(HashSet<BaseNode> usedBaseNodes, NodeState<T> state) where T : BaseNode
        {
            // Nodes without a base node, such as new items, add nothing; the set ignores repeats
            // of the same base node.
            if (state.BaseNode != null)
            {
                usedBaseNodes.Add(state.BaseNode);
            }
        }

        private static NodeState<TNode> GetParentState<TNode>(SynchronizationSet<TNode> synchronizationSet, TNode localNode) where TNode : BaseNode
        {
            // The parent is found by the directory part of CloudRelativePath in the same set, e.g.
            // "a/b/c.txt" looks up "a/b". The result is null when that path is empty or no node
            // sits there, and the Deleted cases read null as "parent not deleted".
            var parentPath = PathExtensions.GetDirectoryName(localNode.CloudRelativePath);
            NodeState<TNode> parentState = null;

            if (!string.IsNullOrEmpty(parentPath))
            {
                var parentNode = synchronizationSet.GetAtPath(parentPath);
                parentState = parentNode != null
                    ? synchronizationSet.NodeStates[parentNode]
                    : null;
            }

            return parentState;
        }

        private void RemoveCloudPendingNodesForNotChangedCloudNodes(SynchronizationSet<CloudNode> cloudSynchronizationSet, CancellationToken token)
        {
            // No download is produced for None or MetadataChange in GenerateCommandsForCloudNode,
            // so the pending cloud record of every such node is deleted.
            foreach (CloudNode node in cloudSynchronizationSet.Nodes)
            {
                token.ThrowIfCancellationRequested();
                var state = cloudSynchronizationSet.NodeStates[node];
                if (state.ChangeType.IsOneOf(NodeChangeType.None, NodeChangeType.MetadataChange))
                {
                    this.pendingNodeRepository.DeletePendingCloudNode(node.Key);
                }
            }
        }

        private CommandsLists CreateCommandsForCloudNodes(SynchronizationSet<CloudNode> cloudSynchronizationSet, HashSet<BaseNode> usedBaseNodes, Dictionary<string, CloudNode> storedCloudNodesByKeyDictionary, CommandsGenerationContext context, CancellationToken ct)
        {
            // Loads all pending cloud records once and keys them by cloud key (ToDictionary throws
            // on a duplicate key), then generates commands node by node and afterwards writes the
            // queued metadata changes.
            var commands = new CommandsLists();

            var pendingCloudNodes = new List<PendingCloudNode>(this.pendingNodeRepository.GetAllPendingCloudNodes());
            var pendingCloudNodesDictionary = pendingCloudNodes.ToDictionary(x => x.CloudNodeKey);

            foreach (CloudNode cloudNode in cloudSynchronizationSet.Nodes)
            {
                ct.ThrowIfCancellationRequested();
                var state = cloudSynchronizationSet.NodeStates[cloudNode];
                AddBaseNodeToSet(usedBaseNodes, state);

                var parentState = GetParentState(cloudSynchronizationSet, cloudNode);
                this.GenerateCommandsForCloudNode(cloudNode, state, parentState, context, commands, pendingCloudNodesDictionary, storedCloudNodesByKeyDictionary);

                // Removing each visited key leaves in the list only records whose key is absent
                // from this run's cloud set; the dictionary keeps them all for lookups.
                pendingCloudNodes.RemoveAll(x => x.CloudNodeKey == cloudNode.Key);
            }

            // Runs after the loop because the per-node code only queues nodes in
            // context.CloudNodesToUpdateMetadata; it also consumes NodesOnSamePaths filled by the
            // local pass.
            UpdateCloudNodesMetadata(context, cloudSynchronizationSet.NodeStates);

            foreach (var pendingNode in pendingCloudNodes)
            {
                // Leftover records whose key still has a synced node are kept for a later run.
                var nodeExists = this.syncedNodeRepository.ContainsNode(pendingNode.CloudNodeKey);
                if (!nodeExists)
                {
                    // This is a pending node that is no longer known as synced, so it can be deleted
                    this.pendingNodeRepository.DeletePendingCloudNode(pendingNode.CloudNodeKey);
                }
            }

            // Only the parallel downloads are sorted; every other list keeps the order in which
            // nodes were visited.
            SortFileTransferCommandsBySize(commands.ParallelCommands);

            return commands;
        }

        private CommandsLists CreateCommandsForLocalNodes(SynchronizationSet<LocalNode> localSynchronizationSet, Dictionary<string, CloudNode> storedCloudNodesPathMap, HashSet<BaseNode> usedBaseNodes, CommandsGenerationContext context, CancellationToken ct)
        {
            // Same shape as the cloud pass, but pending records are keyed by LocalRelativePath,
            // and every leftover record is deleted rather than only those without a synced node.
            var commands = new CommandsLists();

            var pendingLocalNodes = new List<PendingLocalNode>(this.pendingNodeRepository.GetAllPendingLocalNodes());
            var pendingLocalNodesDictionary = pendingLocalNodes.ToDictionary(x => x.LocalRelativePath);

            foreach (LocalNode localNode in localSynchronizationSet.Nodes)
            {
                ct.ThrowIfCancellationRequested();
                var state = localSynchronizationSet.NodeStates[localNode];
                AddBaseNodeToSet(usedBaseNodes, state);

                var parentState = GetParentState(localSynchronizationSet, localNode);

                CloudNode baseCloudNode = null;
                if (state.BaseNode != null)
                {
                    // Throws KeyNotFoundException when no stored cloud node has the base node's
                    // CloudRelativePath, so every matched local base node needs a stored cloud
                    // node at that path.
                    baseCloudNode = storedCloudNodesPathMap[state.BaseNode.CloudRelativePath];
                }

                this.GenerateCommandsForLocalNode(localNode, state, parentState, baseCloudNode, context, commands, pendingLocalNodesDictionary);

                pendingLocalNodes.RemoveAll(x => x.LocalRelativePath == localNode.LocalRelativePath);
            }

            // Runs before the cloud pass starts; base-less local nodes it meets are put into
            // NodesOnSamePaths for UpdateCloudNodesMetadata to pair.
            UpdateLocalNodesMetadata(context, localSynchronizationSet.NodeStates);

            // EarlyFileTransferCommands are not sorted and keep node order.
            SortFileTransferCommandsBySize(commands.ParallelCommands);

            foreach (var pendingNode in pendingLocalNodes)
            {
                // Leftover records belong to paths missing from this run's local set; write-locked
                // ones are first marked resolved through SetLockedNodesErrorResolved, then every
                // leftover record is deleted.
                if (pendingNode.Reason == PendingLocalReason.FileWriteLocked)
                {
                    this.pendingNodeRepository.SetLockedNodesErrorResolved(pendingNode.LocalRelativePath);
                }

                this.pendingNodeRepository.DeletePendingLocalNode(pendingNode.LocalRelativePath);
            }
            
            return commands;
        }

        private void GenerateCommandsForLocalNode(LocalNode node, NodeState<LocalNode> state, NodeState<LocalNode> parentState,
            CloudNode baseCloudNode, CommandsGenerationContext context, CommandsLists commands, Dictionary<string, PendingLocalNode> pendingLocalNodes)
        {
            // Order of work per node: drop a stale pending record, skip write-locked files, build
            // a LocalNodeIdentifier from disk, then pick commands by change type. The list a
            // command goes into decides its batch; metadata updates and delayed renames go into
            // the context.
            LocalNode baseNode = state.BaseNode;

            var syncUserRootPath = syncUser.RootPath;
            // The relative path is rebuilt through syncUser so the pending lookup uses the same
            // GetRelativePath form that CheckIsPendingUploadAndDeleteIfNotFound uses.
            string nodeFullPath = Path.Combine(syncUserRootPath, node.LocalRelativePath);
            var nodeRelativePath = syncUser.GetRelativePath(nodeFullPath);

            pendingLocalNodes.TryGetValue(nodeRelativePath, out PendingLocalNode pendingLocalNode);
            // Passed to uploads as the base cloud key; null when the node has no base node.
            var cloudNodeKey = baseCloudNode?.Key;

            // A pending record for a node with no change, or only a metadata change, is dropped
            // unless a pending cloud record still lists this path as not accessible; a kept record
            // can still trigger the skip below.
            if (pendingLocalNode != null && state.ChangeType.IsOneOf(NodeChangeType.None, NodeChangeType.MetadataChange))
            {
                var hasPendingCloudNodes = this.pendingNodeRepository.GetPendingCloudNodesWithNotAccessibleLocalRelativePath(pendingLocalNode.LocalRelativePath).Any();
                if (!hasPendingCloudNodes)
                {
                    this.pendingNodeRepository.DeletePendingLocalNode(nodeRelativePath);
                    pendingLocalNodes.Remove(nodeRelativePath);
                    pendingLocalNode = null;
                }
            }

            // An unresolved FileWriteLocked record stops all processing of the node, before any
            // disk read or command, except for a recreated directory.
            if (pendingLocalNode != null && pendingLocalNode.Reason == PendingLocalReason.FileWriteLocked && !pendingLocalNode.IsErrorResolved)
            {
                // Recreated directories don't check pending errors, but files do
                if (state.ChangeType != NodeChangeType.Recreated || !node.IsDirectory)
                {
                    return;
                }
            }

            LocalNodeIdentifier nodeIdentifier;
            try
            {
                // IsParentNameChanged becomes allowDifferentParentName; any failure reading the
                // item or its parent is rethrown as NodeSpoiledException carrying the full path.
                nodeIdentifier = this.GetNodeIdentifier(nodeFullPath, node.Checksum, state.IsParentNameChanged);
            }
            catch (Exception ex)
            {
                throw new NodeSpoiledException($"Node identifier cannot be created for {nodeFullPath}", ex);
            }

            switch (state.ChangeType)
            {
                case NodeChangeType.None:
                    break;

                case NodeChangeType.MetadataChange:
                    // Only queued here; UpdateLocalNodesMetadata writes it to the repository after
                    // the loop, and no command is produced.
                    context.LocalNodesToUpdateMetadata.Add(node);
                    break;

                case NodeChangeType.New:
                case NodeChangeType.ContentChange:
                case NodeChangeType.LocalCancelRenameAndContentChange:
                    {
                        if (node.IsDirectory)
                        {
                            // A synced record already at this local path means the target name is
                            // in use, so MakeDirectory is told the destination exists and a rename
                            // is queued for the final delayed-rename batch.
                            var destinationExists = this.syncedNodeRepository.GetNodeByRelativeLocalPath(node.LocalRelativePath) != null;
                            var command = this.commandsFactory.CreateDriveMakeDirectoryCommand(nodeIdentifier, destinationExists);

                            commands.TreeAffectingCommands.Add(command);
                            if (destinationExists)
                            {
                                context.DelayedRenameCommands.Add(this.commandsFactory.CreateDriveRenameCommand(nodeIdentifier, false));
                            }
                        }
                        else
                        {
                            bool isNewNode = state.ChangeType == NodeChangeType.New;
                            if (isNewNode)
                            {
                                // A new file uploads without a base cloud key, even when a base
                                // node was matched.
                                cloudNodeKey = null;
                            }

                            // Cancel-rename-with-content uploads go to EarlyFileTransferCommands,
                            // a sequential batch that runs after local tree changes and before the
                            // parallel uploads.
                            if (state.ChangeType == NodeChangeType.LocalCancelRenameAndContentChange)
                            {
                                this.AddUploadCommandIfNotPending(commands.EarlyFileTransferCommands, nodeIdentifier, cloudNodeKey, false, pendingLocalNodes);
                            }
                            else
                            {
                                this.AddUploadCommandIfNotPending(commands.ParallelCommands, nodeIdentifier, cloudNodeKey, false, pendingLocalNodes);
                            }

                            // When local and cloud were renamed to the same path, the node is also
                            // queued for a metadata update besides the upload.
                            if (state.IsLocalAndCloudRenamedToSamePath)
                            {
                                context.LocalNodesToUpdateMetadata.Add(node);
                            }
                        }
                    }

                    break;

                case NodeChangeType.Recreated:
                    {
                        if (node.IsDirectory)
                        {
                            // A recreated directory is always created with destinationExists
                            // false; a recreated file keeps its base cloud key and uploads with
                            // isRecreate true.
                            var command = this.commandsFactory.CreateDriveMakeDirectoryCommand(nodeIdentifier, false);
                            commands.TreeAffectingCommands.Add(command);
                        }
                        else
                        {
                            this.AddUploadCommandIfNotPending(commands.ParallelCommands, nodeIdentifier, cloudNodeKey, true, pendingLocalNodes);
                        }
                    }

                    break;

                case NodeChangeType.Rename:
                case NodeChangeType.RenameAndContentChange:
                    {
                        // The synced record at the node's current path, if any, occupies the
                        // target, and passing it makes CreateCloudMoveOrRenameCommand queue a
                        // temporary rename. baseNode must be non-null here since its
                        // LocalRelativePath is read.
                        var cloudNode = this.syncedNodeRepository.GetNodeByRelativeLocalPath(nodeRelativePath);

                        var renameCommand = this.CreateCloudMoveOrRenameCommand(nodeIdentifier, node.LocalRelativePath, baseNode.LocalRelativePath, this.CreateDriveRenameCommand, this.CreateDriveMoveCommand, this.CreateDriveMoveAndRenameCommand, cloudNode, context);
                        commands.TreeAffectingCommands.Add(renameCommand);

                        // The rename sits in the tree-affecting batch, which runs before the
                        // parallel uploads, so the upload targets the renamed item.
                        if (state.ChangeType == NodeChangeType.RenameAndContentChange)
                        {
                            this.AddUploadCommandIfNotPending(commands.ParallelCommands, nodeIdentifier, cloudNodeKey, false, pendingLocalNodes);
                        }
                    }

                    break;

                case NodeChangeType.Deleted:
                    {
                        // Only the topmost deleted item gets a command: if "a" and "a/b.txt" are
                        // both deleted, the child sees a Deleted parent state and only "a" is
                        // deleted. Files go to the first batch, directories to the late
                        // DeleteDirectory batch.
                        if (parentState == null || parentState.ChangeType != NodeChangeType.Deleted)
                        {
                            ISyncCommand command = this.commandsFactory.CreateLocalDeleteCommand(nodeFullPath, node.IsDirectory);

                            if (node.IsDirectory)
                            {
                                commands.DeleteDirectoryCommands.Add(command);
                            }
                            else
                            {
                                commands.DeleteFileCommands.Add(command);
                            }
                        }
                    }

                    break;

                case NodeChangeType.TypeChange:
                    {
                        // The synced record at the path supplies the old cloud key to delete;
                        // without it the database is inconsistent and NodeSpoiledException is
                        // thrown.
                        var cloudNode = this.syncedNodeRepository.GetNodeByRelativeLocalPath(nodeRelativePath);

                        if (cloudNode == null)
                        {
                            throw new NodeSpoiledException("Unexpected database state encountered with node in TypeChange state");
                        }

                        // Directory replacing a file: the cloud delete and the directory creation
                        // are both put in DeleteFileCommands, so they run in the first batch,
                        // delete first. File replacing a directory: the delete and the upload run
                        // in the DeleteDirectory batch, in that order.
                        if (node.IsDirectory)
                        {
                            commands.DeleteFileCommands.Add(this.commandsFactory.CreateDriveDeleteByKeyCommand(cloudNode.Cloud.Key));
                            commands.DeleteFileCommands.Add(this.commandsFactory.CreateDriveMakeDirectoryCommand(nodeIdentifier, false));
                        }
                        else
                        {
                            commands.DeleteDirectoryCommands.Add(this.commandsFactory.CreateDriveDeleteByKeyCommand(cloudNode.Cloud.Key));
                            this.AddUploadCommandIfNotPending(commands.DeleteDirectoryCommands, nodeIdentifier, cloudNodeKey, false, pendingLocalNodes);
                        }
                    }

                    break;

                case NodeChangeType.LocalCancelRename:
                    {
                        // The synced record at this path gets a temporary local name, saved at
                        // once, and the node is then queued so UpdateLocalNodesMetadata rewrites
                        // the record from the current node.
                        var syncingNode = this.syncedNodeRepository.GetNodeByRelativeLocalPath(nodeRelativePath);
                        if (syncingNode != null)
                        {
                            syncingNode.Local.Name = PathExtensions.GenerateTempName(syncingNode.Local.Name);
                            this.syncedNodeRepository.UpdateNode(syncingNode, false);
                        }

                        context.LocalNodesToUpdateMetadata.Add(node);
                        break;
                    }

                case NodeChangeType.LocalConflict:
                    {
                        if (node.IsDirectory)
                        {
                            // A directory conflict is one tree-affecting command; a file conflict
                            // depends on pending uploads, which AddLocalFileConflictCommand
                            // checks.
                            var command = this.commandsFactory.CreateLocalDirectoryConflictCommand(nodeIdentifier);
                            commands.TreeAffectingCommands.Add(command);
                        }
                        else
                        {
                            this.AddLocalFileConflictCommand(context, commands.TreeAffectingCommands, commands.ParallelCommands, nodeIdentifier, cloudNodeKey, pendingLocalNodes);
                        }
                    }

                    break;

                case NodeChangeType.LocalRenameConflict:
                    {
                        // Passes null as nodeAtSamePath, so no temporary rename is queued. A same
                        // parent yields DriveRenameConflict; any other case yields
                        // DriveMoveAndRenameConflict, since that function is given for both move
                        // and move-and-rename.
                        var renameCommand = this.CreateCloudMoveOrRenameCommand(nodeIdentifier, node.LocalRelativePath, baseNode.LocalRelativePath, this.CreateDriveRenameConflictCommand, this.CreateDriveMoveAndRenameConflictCommand, this.CreateDriveMoveAndRenameConflictCommand, null, context);
                        commands.TreeAffectingCommands.Add(renameCommand);
                    }

                    break;
            }
        }

        private void AddLocalFileConflictCommand(CommandsGenerationContext context,
            IList<ISyncCommand> commands,
            IList<IFileTransferCommand> fileTransferCommands,
            LocalNodeIdentifier nodeIdentifier,
            string cloudNodeKey,
            Dictionary<string, PendingLocalNode> pendingLocalNodes)
        {
            // With an unresolved pending upload at the path, only the drive-side conflict rename
            // is queued in the tree-affecting batch. Otherwise a local file conflict command joins
            // the parallel transfers, and its base cloud key is recorded so the cloud pass skips
            // renaming that node for RenameAndContentChange.
            if (this.CheckIsPendingUploadAndDeleteIfNotFound(nodeIdentifier, pendingLocalNodes))
            {
                commands.Add(this.commandsFactory.CreateDriveRenameConflictCommand(nodeIdentifier));
            }
            else
            {
                fileTransferCommands.Add(this.commandsFactory.CreateLocalFileConflictCommand(nodeIdentifier));
                if (cloudNodeKey != null)
                {
                    context.LocalConflictKeys.Add(cloudNodeKey);
                }
            }
        }

        private void AddUploadCommandIfNotPending(IList<ISyncCommand> commands, LocalNodeIdentifier nodeIdentifier, string baseCloudNodeKey, bool isRecreate, Dictionary<string, PendingLocalNode> pendingLocalNodes)
        {
            // Two overloads exist because target lists are typed ISyncCommand (TypeChange) or
            // IFileTransferCommand (transfer batches); both skip the upload whenever the pending
            // check returns true.
            if (!this.CheckIsPendingUploadAndDeleteIfNotFound(nodeIdentifier, pendingLocalNodes))
            {
                commands.Add(this.commandsFactory.CreateUploadFileCommand(nodeIdentifier, baseCloudNodeKey, isRecreate));
            }
        }

        private void AddUploadCommandIfNotPending(IList<IFileTransferCommand> fileTransferCommands, LocalNodeIdentifier nodeIdentifier, string baseCloudNodeKey, bool isRecreate, Dictionary<string, PendingLocalNode> pendingLocalNodes)
        {
            if (!this.CheckIsPendingUploadAndDeleteIfNotFound(nodeIdentifier, pendingLocalNodes))
            {
                fileTransferCommands.Add(this.commandsFactory.CreateUploadFileCommand(nodeIdentifier, baseCloudNodeKey, isRecreate));
            }
        }

        private bool CheckIsPendingUploadAndDeleteIfNotFound(LocalNodeIdentifier nodeIdentifier, Dictionary<string, PendingLocalNode> pendingLocalNodes)
        {
            // Reads the repository directly rather than the dictionary, so records dropped earlier
            // in this run are not found here.
            string relativeLocalPath = syncUser.GetRelativePath(nodeIdentifier.FullPath);
            PendingLocalNode pendingLocalNode = this.pendingNodeRepository.GetPendingLocalNode(relativeLocalPath);

            if (pendingLocalNode is not null)
            {
                // A record whose LocalIndexNode differs from the current item's means the path now
                // holds a different item: the record is deleted and false is returned so the
                // upload goes ahead. E.g. record 42 against file 57 gives false; record 42 against
                // file 42, unresolved, gives true.
                var inNewLocation = pendingLocalNode.LocalIndexNode != nodeIdentifier.IndexNode;
                if (inNewLocation)
                {
                    this.pendingNodeRepository.DeletePendingLocalNode(pendingLocalNode.LocalRelativePath);
                    // When the record had no index node it is deleted from the repository but its
                    // dictionary entry is left in place.
                    if (pendingLocalNode.LocalIndexNode is not null)
                    {
                        pendingLocalNodes.Remove(pendingLocalNode.LocalRelativePath);
                    }

                    return false;
                }
            }

            // Same item: true only while the record exists and is unresolved; a resolved record
            // lets the upload through.
            return pendingLocalNode is not null && !pendingLocalNode.IsErrorResolved;
        }

        private LocalNodeIdentifier GetNodeIdentifier(string fullPath, string checksum, bool allowDifferentParentName)
        {
            // Gathers the item's file system info and file information plus the parent's by path;
            // the identifier combines both index nodes, the full path, the size, the given
            // checksum and the last write time in UTC. Failures propagate to the caller, which
            // wraps them.
            var nodeInfo = this.fileSystemFacade.GetFileSystemInfo(fullPath);
            var fileInformation = this.fileSystemFacade.GetFileInformationByFileInfo(nodeInfo);

            string parentPath = Path.GetDirectoryName(fullPath);
            var parentInformation = this.fileSystemFacade.GetFileInformationByPath(parentPath, true);

            long fileSize = (long)fileInformation.FileSize;
            return new LocalNodeIdentifier(fileInformation.IndexNode, parentInformation.IndexNode, fullPath, fileSize, checksum, nodeInfo.LastWriteTimeUtc, allowDifferentParentName);
        }

        private void GenerateCommandsForCloudNode(CloudNode node, NodeState<CloudNode> state, NodeState<CloudNode> parentState, CommandsGenerationContext context, CommandsLists commands,
            Dictionary<string, PendingCloudNode> pendingCloudNodes, Dictionary<string, CloudNode> storedCloudNodesByKeyDictionary)
        {
            // Cloud counterpart of GenerateCommandsForLocalNode: skip nodes whose file is in use,
            // store a changed write timestamp, then pick commands by change type.
            CloudNode baseNode = state.BaseNode;
            ISyncCommand command;

            pendingCloudNodes.TryGetValue(node.Key, out PendingCloudNode pendingCloudNode);
            // Returning here also skips the timestamp update below, so the stored timestamp stays
            // old while the FileInUse record is unresolved.
            if (pendingCloudNode != null && !pendingCloudNode.IsErrorResolved && pendingCloudNode.Reason == PendingCloudReason.FileInUse)
            {
                return;
            }

            // A changed write timestamp is saved at once, whatever the change type. For Rename
            // states baseNode must be non-null, since its ParentKey is read to decide whether the
            // hash is kept.
            if (storedCloudNodesByKeyDictionary.TryGetValue(node.Key, out var storedCloudNode))
            {
                var currentWriteOperationTimestamp = storedCloudNode.WriteOperationTimestamp;
                var newWriteOperationTimestamp = node.WriteOperationTimestamp;
                if (currentWriteOperationTimestamp != newWriteOperationTimestamp)
                {
                    var shouldUpdateHash = true;
                    // Do not update hash for node that has changed parent and name
                    // This will avoid removing regenerated historic version of node on next sync run and will allow to use it on previous versions screen
                    if (state.ChangeType.IsOneOf(NodeChangeType.Rename, NodeChangeType.RenameAndContentChange))
                    {
                        shouldUpdateHash = node.ParentKey == baseNode.ParentKey;
                    }

                    this.syncedNodeRepository.UpdateWriteOperationTimestamp(node.Key, node.WriteOperationTimestamp, shouldUpdateHash);
                }
            }

            switch (state.ChangeType)
            {
                case NodeChangeType.None:
                    break;

                case NodeChangeType.MetadataChange:
                    {
                        // A metadata change at a path other than the base's, or with no base,
                        // looks for a synced record at the new parent key and name; if found a
                        // local move or rename is generated, otherwise only metadata is queued.
                        if (baseNode?.CloudRelativePath != node.CloudRelativePath)
                        {
                            var nodeAtSamePath = this.syncedNodeRepository.GetNodeByParentKeyAndCloudName(node.ParentKey, node.Name);
                            if (nodeAtSamePath != null)
                            {
                                // CreateLocalMoveOrRenameCommand returns null when parent and name
                                // both match the base; then nothing is added to the tree-affecting
                                // batch.
                                command = this.CreateLocalMoveOrRenameCommand(node, state.BaseNode, nodeAtSamePath, context);
                                if (command != null)
                                {
                                    commands.TreeAffectingCommands.Add(command);
                                }
                            }
                            else
                            {
                                context.CloudNodesToUpdateMetadata.Add(node);
                            }
                        }
                        else
                        {
                            context.CloudNodesToUpdateMetadata.Add(node);
                        }
                    }

                    break;

                case NodeChangeType.New:
                case NodeChangeType.ContentChange:
                    {
                        if (node.IsDirectory)
                        {
                            // Mirrors the local directory case: an existing synced record at the
                            // new parent key and name makes MakeDirectory treat the destination as
                            // existing and queues a delayed local rename.
                            var nodeAtSamePath = this.syncedNodeRepository.GetNodeByParentKeyAndCloudName(node.ParentKey, node.Name);
                            command = this.commandsFactory.CreateLocalMakeDirectoryCommand(node, nodeAtSamePath != null);
                            commands.TreeAffectingCommands.Add(command);

                            if (nodeAtSamePath != null)
                            {
                                context.DelayedRenameCommands.Add(this.commandsFactory.CreateLocalRenameCommand(node, false));
                            }
                        }
                        else
                        {
                            // The base node is passed so the download is flagged as a replacement
                            // when its key differs from the new node's.
                            this.AddDownloadCommandIfNotPending(commands.ParallelCommands, node, state.BaseNode, false, pendingCloudNodes);
                            if (state.IsLocalAndCloudRenamedToSamePath)
                            {
                                context.CloudNodesToUpdateMetadata.Add(node);
                            }
                        }
                    }

                    break;

                case NodeChangeType.Recreated:
                    {
                        if (node.IsDirectory)
                        {
                            command = this.commandsFactory.CreateLocalMakeDirectoryCommand(node, false);
                            commands.TreeAffectingCommands.Add(command);
                        }
                        else
                        {
                            // Recreated files download with isRecreate true and keep the base
                            // node.
                            this.AddDownloadCommandIfNotPending(commands.ParallelCommands, node, state.BaseNode, true, pendingCloudNodes);
                        }
                    }

                    break;

                case NodeChangeType.Rename:
                    {
                        // The synced record at the new parent key and name, if any, makes the move
                        // or rename use a temporary name.
                        var nodeAtSamePath = this.syncedNodeRepository.GetNodeByParentKeyAndCloudName(node.ParentKey, node.Name);

                        command = this.CreateLocalMoveOrRenameCommand(node, state.BaseNode, nodeAtSamePath, context);
                        if (command != null)
                        {
                            commands.TreeAffectingCommands.Add(command);
                        }
                    }

                    break;

                case NodeChangeType.RenameAndContentChange:
                {
                    // The download is queued regardless of conflicts; only the rename depends on
                    // LocalConflictKeys, which the local pass filled.
                    this.AddDownloadCommandIfNotPending(commands.ParallelCommands, node, state.BaseNode, false, pendingCloudNodes);

                    // Don't try to rename node if a local conflict was already detected for it
                    if (!context.LocalConflictKeys.Contains(node.Key))
                    {
                        var nodeAtSamePath = this.syncedNodeRepository.GetNodeByParentKeyAndCloudName(node.ParentKey, node.Name);
                        command = this.CreateLocalMoveOrRenameCommand(node, state.BaseNode, nodeAtSamePath, context);
                        if (command != null)
                        {
                            commands.TreeAffectingCommands.Add(command);
                        }
                    }
                }

                break;

                case NodeChangeType.Deleted:
                {
                    // Same topmost-only rule as the local Deleted case; directories are deleted by
                    // key in the late batch, files in the first.
                    if (parentState == null || parentState.ChangeType != NodeChangeType.Deleted)
                    {
                        if (node.IsDirectory)
                        {
                            commands.DeleteDirectoryCommands.Add(this.commandsFactory.CreateDriveDeleteByKeyCommand(node.Key));
                        }
                        else
                        {
                            commands.DeleteFileCommands.Add(this.commandsFactory.CreateDriveDeleteByKeyCommand(node.Key));
                        }
                    }
                }

                break;

                case NodeChangeType.TypeChange:
                {
                    // The old synced record is found by parent key and name; its cloud key gives
                    // the relative local path of the old local item, which is deleted by full
                    // path.
                    var syncingNode = this.syncedNodeRepository.GetNodeByParentKeyAndCloudName(node.ParentKey, node.Name);

                    if (syncingNode == null)
                    {
                        throw new NodeSpoiledException("Unexpected database state encountered with node in TypeChange state");
                    }

                    var relativeLocalPath = this.syncedNodeRepository.GetRelativeLocalPath(syncingNode.Cloud.Key);

                    var syncUserRootPath = syncUser.RootPath;
                    string nodeFullPath = Path.Combine(syncUserRootPath, relativeLocalPath);

                    // Directory replacing a file: local delete and local directory creation both
                    // run in the first batch. File replacing a directory: local delete and
                    // download run in the DeleteDirectory batch; the download gets no base node,
                    // so it is never a replacement.
                    if (node.IsDirectory)
                    {
                        commands.DeleteFileCommands.Add(this.commandsFactory.CreateLocalDeleteCommand(nodeFullPath, syncingNode.IsDirectory));
                        commands.DeleteFileCommands.Add(this.commandsFactory.CreateLocalMakeDirectoryCommand(node, false));
                    }
                    else
                    {
                        commands.DeleteDirectoryCommands.Add(this.commandsFactory.CreateLocalDeleteCommand(nodeFullPath, syncingNode.IsDirectory));
                        this.AddDownloadCommandIfNotPending(commands.DeleteDirectoryCommands, node, null, false, pendingCloudNodes);
                    }
                }

                break;
            }
        }

        private void AddDownloadCommandIfNotPending(IList<ISyncCommand> commands, CloudNode node, CloudNode baseNode, bool isRecreate, Dictionary<string, PendingCloudNode> pendingCloudNodes)
        {
            // Overload for the ISyncCommand lists used by TypeChange; the download is skipped
            // while an unresolved RemoteFileError record exists for the key.
            if (!this.CheckIsPendingDownloadAndUpdateIfNeeded(node, pendingCloudNodes))
            {
                var replaceDownload = IsReplaceDownload(node, baseNode);
                commands.Add(this.commandsFactory.CreateDownloadFileCommand(node, isRecreate, replaceDownload, baseNode?.Key));
            }
        }

        private void AddDownloadCommandIfNotPending(IList<IFileTransferCommand> fileTransferCommands, CloudNode node, CloudNode baseNode, bool isRecreate, Dictionary<string, PendingCloudNode> pendingCloudNodes)
        {
            // Overload for the parallel download list.
            if (!this.CheckIsPendingDownloadAndUpdateIfNeeded(node, pendingCloudNodes))
            {
                var replaceDownload = IsReplaceDownload(node, baseNode);
                fileTransferCommands.Add(this.commandsFactory.CreateDownloadFileCommand(node, isRecreate, replaceDownload, baseNode?.Key));
            }
        }

        private bool IsReplaceDownload(CloudNode node, CloudNode baseNode)
        {
            // A replacement download means the item at this path had a different cloud key, e.g.
            // base "K1" and node "K2" gives true; same key or no base gives false.
            return baseNode is not null && node.Key != baseNode.Key;
        }

        private bool CheckIsPendingDownloadAndUpdateIfNeeded(CloudNode downloadCloudNode, Dictionary<string, PendingCloudNode> pendingCloudNodes)
        {
            pendingCloudNodes.TryGetValue(downloadCloudNode.Key, out PendingCloudNode pendingCloudNode);
            // Only unresolved RemoteFileError records block a download; FileInUse records were
            // already handled before the switch in GenerateCommandsForCloudNode.
            if (pendingCloudNode != null && !pendingCloudNode.IsErrorResolved && pendingCloudNode.Reason == PendingCloudReason.RemoteFileError)
            {
                // The stored size follows the current cloud size even while blocked, e.g. record
                // size 100 and node size 120 saves 120 and still returns true.
                if (pendingCloudNode.Size != downloadCloudNode.Size)
                {
                    pendingCloudNode.Size = downloadCloudNode.Size;
                    this.pendingNodeRepository.Update(pendingCloudNode);
                }

                return true;
            }

            return false;
        }

        private void UpdateLocalNodesMetadata(CommandsGenerationContext context, IReadOnlyDictionary<LocalNode, NodeState<LocalNode>> nodeStates)
        {
            // Writes queued local metadata into the synced records in one batch after the local
            // pass; nothing is read or written when no node was queued.
            if (context.LocalNodesToUpdateMetadata.Count == 0)
            {
                return;
            }

            var nodesToUpdate = new List<SyncedNode>();

            foreach (LocalNode localNode in context.LocalNodesToUpdateMetadata)
            {
                var nodeState = nodeStates[localNode];
                var baseNode = nodeState.BaseNode;

                if (baseNode == null)
                {
                    // A node without a base node has no synced record yet; it is kept by
                    // CloudRelativePath for UpdateCloudNodesMetadata to pair with the cloud node
                    // at the same path.
                    context.NodesOnSamePaths.Add(localNode.CloudRelativePath, localNode);
                    continue;
                }

                // A base node missing from the database throws before UpdateNodes is called, so
                // none of this batch is saved.
                var existingNode = this.syncedNodeRepository.GetNode(baseNode.IndexNode);
                if (existingNode == null)
                {
                    throw new InvalidSyncStateException($"Node with indexNode {baseNode.IndexNode} missing in database");
                }

                existingNode.Local.IndexNode = localNode.IndexNode;
                existingNode.Local.Volume = localNode.Volume;

                // The cloud parent key follows the local parent: the synced record found by the
                // parent index node supplies it, and if the node has no parent index node or no
                // record is found the parent key becomes null.
                SyncedNode parentNode = null;
                if (localNode.ParentIndexNode != null)
                {
                    parentNode = this.syncedNodeRepository.GetNode(localNode.ParentIndexNode.Value);
                }

                if (parentNode?.Cloud.Key != existingNode.Cloud.ParentKey)
                {
                    existingNode.Cloud.ParentKey = parentNode?.Cloud.Key;
                }

                // On a local name change the record takes the new local name, and its cloud name
                // is set to a temporary name derived from it.
                if (existingNode.Local.Name != localNode.Name)
                {
                    existingNode.Local.Name = localNode.Name;
                    existingNode.Cloud.Name = PathExtensions.GenerateTempName(localNode.Name);
                }

                // Don't update Metadata when all metadata is up to date and is same as node in remote XML. Empty directories metadata is changed on every sync run (due to error count change)
                if (!nodeState.IsLocalAndCloudRenamedToSamePath || nodeState.ChangeType == NodeChangeType.MetadataChange)
                {
                    existingNode.Local.Size = localNode.Size;
                    existingNode.Cloud.Size = localNode.Size;
                    existingNode.Local.Modified = localNode.Modified;
                    existingNode.Local.Created = localNode.Created;
                }

                nodesToUpdate.Add(existingNode);
            }

            // Can be called with an empty list when every queued node lacked a base node.
            this.syncedNodeRepository.UpdateNodes(nodesToUpdate, false);
        }

        private void UpdateCloudNodesMetadata(CommandsGenerationContext context,
            IReadOnlyDictionary<CloudNode, NodeState<CloudNode>> nodeStates)
        {
            // Writes queued cloud metadata. Three outcomes per node: a fresh record pairing it
            // with a base-less local node at the same path, a re-created record when the cloud key
            // changed, or an update of the existing record.
            if (context.CloudNodesToUpdateMetadata.Count == 0)
            {
                return;
            }

            var nodesToUpdate = new List<SyncedNode>();

            foreach (CloudNode cloudNode in context.CloudNodesToUpdateMetadata)
            {
                var nodeState = nodeStates[cloudNode];
                var baseNode = nodeState.BaseNode;

                // Pairing is by CloudRelativePath only; the new record is inserted immediately,
                // outside the batch update.
                if (context.NodesOnSamePaths.TryGetValue(cloudNode.CloudRelativePath, out var localNodeAtSameLocation))
                {
                    var syncedNode = new SyncedNode(cloudNode, localNodeAtSameLocation);
                    this.syncedNodeRepository.InsertNode(syncedNode);
                }
                else
                {
                    // baseNode must be non-null on this branch; a missing record throws
                    // InvalidSyncStateException before the batch update, so nothing of this batch
                    // is saved.
                    var existingNode = this.syncedNodeRepository.GetNode(baseNode.Key);
                    bool insertNode = false;

                    if (existingNode is not null)
                    {
                        // Notes:
                        // 1. In case the remote deletes a regular file and creates a dir at the path where the file was previously deleted,
                        //      GetMetaData returns the existing file node (obsolete) instead of the newly created one
                        // 2. if remote deleted a directory and created a new one at the same location, existing unmodified nodes will use the new key
                        //      and will be re-uploaded as new file nodes

                        if (existingNode.Cloud.Key != cloudNode.Key)
                        {
                            logger.LogInfo($"Cloud Node {baseNode.Name} has changed its key from {baseNode.Key} to {cloudNode.Key} (directory deleted and new one created with same path)");

                            // The replacement record gets a new CloudNode carrying only key, type
                            // and write timestamp plus the existing local half; the old record is
                            // removed through DeleteNodeRecursive, and the remaining cloud fields
                            // are filled below before insertion.
                            existingNode = new SyncedNode(new CloudNode(cloudNode.Key, cloudNode.IsDirectory) { WriteOperationTimestamp = cloudNode.WriteOperationTimestamp }, existingNode.Local);
                            this.syncedNodeRepository.DeleteNodeRecursive(baseNode.Key);

                            insertNode = true;
                        }

                        // Don't update Metadata when all metadata is up to date and is same as node in remote XML. Empty directories metadata is changed on every sync run (due to error count change)
                        if (!nodeState.IsLocalAndCloudRenamedToSamePath || nodeState.ChangeType == NodeChangeType.MetadataChange)
                        {
                            existingNode.Cloud.Size = cloudNode.Size;
                            existingNode.Cloud.HeadRevision = cloudNode.HeadRevision;
                            existingNode.Cloud.Modified = cloudNode.Modified;
                            existingNode.Cloud.Created = cloudNode.Created;
                            existingNode.Cloud.ContentType = cloudNode.ContentType;
                        }

                        // Parent key and name are always copied, even when the size and date
                        // fields are left untouched.
                        existingNode.Cloud.ParentKey = cloudNode.ParentKey;
                        existingNode.Cloud.Name = cloudNode.Name;

                        if (insertNode)
                        {
                            this.syncedNodeRepository.InsertNode(existingNode);
                        }
                        else
                        {
                            nodesToUpdate.Add(existingNode);
                        }
                    }
                    else
                    {
                        throw new InvalidSyncStateException($"Node {baseNode.Key} missing in database");
                    }
                }
            }

            // Updates use true here where the local batch uses false.
            this.syncedNodeRepository.UpdateNodes(nodesToUpdate, true);
        }

        /// <summary>
        /// These wrappers bring the factory methods to the shared Func&lt;LocalNodeIdentifier,
        /// bool, ISyncCommand&gt; shape so CreateCloudMoveOrRenameCommand can choose among them.
        /// </summary>
        private ISyncCommand CreateDriveRenameCommand(LocalNodeIdentifier nodeIdentifier, bool useTempName)
        {
            return this.commandsFactory.CreateDriveRenameCommand(nodeIdentifier, useTempName);
        }

        private ISyncCommand CreateDriveMoveCommand(LocalNodeIdentifier nodeIdentifier, bool useTempName)
        {
            return this.commandsFactory.CreateDriveMoveCommand(nodeIdentifier, useTempName);
        }

        private ISyncCommand CreateDriveMoveAndRenameCommand(LocalNodeIdentifier nodeIdentifier, bool useTempName)
        {
            return this.commandsFactory.CreateDriveMoveAndRenameCommand(nodeIdentifier, useTempName);
        }

        /// <summary>
        /// The conflict factory methods take only the identifier, so useTempName is not passed on.
        /// </summary>
        private ISyncCommand CreateDriveRenameConflictCommand(LocalNodeIdentifier nodeIdentifier, bool useTempName)
        {
            return this.commandsFactory.CreateDriveRenameConflictCommand(nodeIdentifier);
        }

        private ISyncCommand CreateDriveMoveAndRenameConflictCommand(LocalNodeIdentifier nodeIdentifier, bool useTempName)
        {
            return this.commandsFactory.CreateDriveMoveAndRenameConflictCommand(nodeIdentifier);
        }

        // This method checks location of the synced node. If at the specified move location there
        // is already node (usually deleted), then call local rename of it, which will free up the name.
        private ISyncCommand CreateLocalMoveOrRenameCommand(CloudNode node, CloudNode baseNode, SyncedNode nodeAtSamePath, CommandsGenerationContext context)
        {
            // The temporary rename is queued before the move or rename is chosen, so it is added
            // even when the method then returns null.
            var shouldMakeTempRename = nodeAtSamePath is not null;
            // If some item is already on new path, we have changed name and we should do temp rename.
            // Temp rename is needed because of names conflict.
            if (shouldMakeTempRename)
            {
                context.DelayedRenameCommands.Add(this.commandsFactory.CreateLocalRenameCommand(node, false));
            }

            // Same parent with a new name gives a rename, e.g. "a" to "b" under P1; a different
            // parent gives a move whatever the name; same parent and name gives null, which
            // callers check.
            if (node.ParentKey == baseNode.ParentKey && node.Name != baseNode.Name)
            {
                return this.commandsFactory.CreateLocalRenameCommand(node, shouldMakeTempRename);
            }

            if (node.ParentKey != baseNode.ParentKey)
            {
                return this.commandsFactory.CreateLocalMoveCommand(node, shouldMakeTempRename);
            }

            return null;
        }

        private ISyncCommand CreateCloudMoveOrRenameCommand(LocalNodeIdentifier nodeIdentifier, string localRelativePath, string baseLocalRelativePath, Func<LocalNodeIdentifier, bool, ISyncCommand> renameCommandFunc, Func<LocalNodeIdentifier, bool, ISyncCommand> moveCommandFunc, Func<LocalNodeIdentifier, bool, ISyncCommand> renameAndMoveCommandFunc, SyncedNode nodeAtSamePath, CommandsGenerationContext context)
        {
            // Path.GetDirectoryName returns null for a root path, so null falls back to an empty
            // parent and such paths compare as equal parents.
            var cloudNodeParentPath = Path.GetDirectoryName(localRelativePath) ?? string.Empty;
            var baseNodeParentPath = Path.GetDirectoryName(baseLocalRelativePath) ?? string.Empty;

            // A temporary rename is queued only when an item occupies the target and the target
            // path was not already recorded as temp-renamed; the base path is recorded so a later
            // node moving into it does not queue a second temporary rename.
            var shouldMakeTempRename = nodeAtSamePath is not null && !context.LocalTempRenamedPaths.Contains(localRelativePath);
            if (shouldMakeTempRename)
            {
                context.LocalTempRenamedPaths.Add(baseLocalRelativePath);
                context.DelayedRenameCommands.Add(renameCommandFunc(nodeIdentifier, false));
            }

            // Parents compare case-insensitively: "docs/a.txt" to "Docs/b.txt" counts as the same
            // parent and yields a rename.
            if (string.Equals(cloudNodeParentPath, baseNodeParentPath, StringComparison.OrdinalIgnoreCase))
            {
                // parent is the same, only the name has changed
                return renameCommandFunc(nodeIdentifier, shouldMakeTempRename);
            }

            var cwdName = Path.GetFileName(localRelativePath) ?? string.Empty;
            var baseNodeName = Path.GetFileName(baseLocalRelativePath) ?? string.Empty;

            // Names compare case-sensitively, so "docs/a.txt" to "old/a.txt" is a move while
            // "docs/a.txt" to "old/A.txt" is a move and rename.
            if (cwdName.Equals(baseNodeName, StringComparison.Ordinal))
            {
                // name is the same, but parent is different
                return moveCommandFunc(nodeIdentifier, shouldMakeTempRename);
            }

            // BOTH name and parent has changed
            return renameAndMoveCommandFunc(nodeIdentifier, shouldMakeTempRename);
        }
    }
}

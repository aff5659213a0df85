/*
 * Resolves a conflict for a local item that was both moved and renamed. The item is first moved
 * aside on disk to a path from IConflictPathGenerator, and that new location is then sent to the
 * cloud as a move followed by a rename. The order matters: both cloud steps read the item at the
 * conflict path, so they run only after the local move succeeds. The pending entry for the
 * original path is cleared only after both cloud steps finish. The base class is constructed with
 * useTempName false.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using Synchronizer.Common;
using Synchronizer.Core.Data;
using Synchronizer.Core.Synchronization;
using Synchronizer.Drive;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.Storage.Contracts;

namespace Synchronizer.Core.Commands
{
    public class OutgoingMoveAndRenameConflictCommand : OutgoingMoveAndRenameCommand
    {
        private readonly IConflictPathGenerator conflictPathGenerator;

        public OutgoingMoveAndRenameConflictCommand(
            ISyncedNodeRepository syncedNodeRepository,
            IFileSystemFacade fileSystemFacade,
            IPendingNodeRepository pendingNodeRepository,
            IWriteOperationsCountRepository writeOperationsCountRepository,
            ILogger logger,
            ISyncUser syncUser,
            IFilesSync filesSyncFeed,
            IFileResultConverter fileResultConverter,
            IConflictPathGenerator conflictPathGenerator,
            LocalNodeIdentifier nodeIdentifier)
            : base(
                  syncedNodeRepository,
                  fileSystemFacade,
                  pendingNodeRepository,
                  writeOperationsCountRepository,
                  logger,
                  syncUser,
                  filesSyncFeed,
                  fileResultConverter,
                  nodeIdentifier,
                  false)
        {
            this.conflictPathGenerator = conflictPathGenerator;
        }

        public override string ToString()
        {
            return "Move (and rename) with conflict of file/folder on cloud '" + nodeIdentifier.FullPath + "'";
        }

        protected async override Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            // Throws NodeSpoiledException if the item is gone or its index node or parent index
            // node no longer match the identifier.
            string fullPath = GetFullPathAndThrowIfSpoiled(nodeIdentifier);
            SyncedNode movedNodeSyncedNode = syncedNodeRepository.GetNode(nodeIdentifier.IndexNode);

            // The directory attribute chooses between MoveDirectory and MoveFile and is also
            // passed to the conflict path generator.
            bool isDirectory = fileSystemFacade.GetFileSystemInfo(fullPath).Attributes.HasFlag(FileAttributes.Directory);
            string newConflictFullPath = conflictPathGenerator.GetConflictPath(fullPath, isDirectory);

            // If the item is locked, it stays at fullPath, pending entries are written, and
            // nothing is sent to the cloud.
            if (!MoveFileOrDirectoryWithLockHandling(fullPath, newConflictFullPath, isDirectory, movedNodeSyncedNode.Cloud.Key, nodeIdentifier.IndexNode, movedNodeSyncedNode.Cloud.Name, cancellationToken))
            {
                return;
            }

            // With MergeAlways, ExecuteMoveAsync stores the cleaned name from the cloud result as
            // the cloud name. Because useTempName is false here, the local name is taken from the
            // conflict path. The node it returns is handed to the rename.
            CloudNode moveNodeCloudNode = await ExecuteMoveAsync(newConflictFullPath, DeduplicateStrategy.MergeAlways, cancellationToken);
            await ExecuteRenameAsync(newConflictFullPath, moveNodeCloudNode, cancellationToken);
            // Passing true limits the deletion to entries whose reason is CannotBeRead.
            RemoveFromPendingLocalNode(fullPath, true);
        }
    }
}

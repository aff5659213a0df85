/*
 * Sends a local move to the cloud. ExecuteMoveAsync identifies the moved item and its new parent
 * by file index node through the synced-node repository and issues a MoveTo request with retry. It
 * then rewrites the synced node's parent, write timestamp and, under MergeAlways, its names, and
 * records the returned write-operations count. With useTempName, ExecuteCoreAsync moves using
 * MergeAlways and then renames the cloud node back to the name recorded before the move; without
 * it, it moves using RefuseAlways and does no rename. Derived conflict commands call
 * ExecuteMoveAsync with their own conflict path.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SyncFiles;
using Synchronizer.Common;
using Synchronizer.Core.Data;
using Synchronizer.Core.Exceptions;
using Synchronizer.Core.Synchronization;
using Synchronizer.Drive;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.Storage.Contracts;

namespace Synchronizer.Core.Commands
{
    public class OutgoingMoveCommand : OutgoingCommandBase
    {
        protected readonly LocalNodeIdentifier nodeIdentifier;
        /// <summary>
        /// Chooses both the deduplication strategy of the move and whether a cloud rename follows
        /// it; it is also passed on to that rename.
        /// </summary>
        protected bool useTempName;

        public OutgoingMoveCommand(
            ISyncedNodeRepository syncedNodeRepository,
            IFileSystemFacade fileSystemFacade,
            IPendingNodeRepository pendingNodeRepository,
            IWriteOperationsCountRepository writeOperationsCountRepository,
            ILogger logger,
            ISyncUser syncUser,
            IFilesSync filesSyncFeed,
            IFileResultConverter fileResultConverter,
            LocalNodeIdentifier nodeIdentifier,
            bool useTempName)
            : base(
                  syncedNodeRepository,
                  fileSystemFacade,
                  syncUser,
                  logger,
                  filesSyncFeed,
                  pendingNodeRepository,
                  writeOperationsCountRepository,
                  fileResultConverter)
        {
            this.nodeIdentifier = nodeIdentifier;
            this.useTempName = useTempName;
        }

        public override string ToString()
        {
            return "Move file/directory on cloud '" + nodeIdentifier.FullPath + "'";
        }

        protected async override Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            string fullPath = GetFullPathAndThrowIfSpoiled(nodeIdentifier);
            DeduplicateStrategy deduplicateStrategy = useTempName ? DeduplicateStrategy.MergeAlways : DeduplicateStrategy.RefuseAlways;
            if (useTempName)
            {
                // This snapshot is taken before the move because ExecuteMoveAsync overwrites
                // Cloud.Name with the name in the cloud's result. The earlier name is what the
                // follow-up rename restores.
                SyncedNode syncedNodeBeforeMove = syncedNodeRepository.GetNode(nodeIdentifier.IndexNode);
                await ExecuteMoveAsync(fullPath, deduplicateStrategy, cancellationToken);

                // Re-read so the rename starts from the parent key, timestamp and names that
                // ExecuteMoveAsync just stored.
                SyncedNode syncedNodeAfterMove = syncedNodeRepository.GetNode(nodeIdentifier.IndexNode);
                await RenameCloudCoreAsync(syncedNodeBeforeMove.Cloud.Name, syncedNodeAfterMove, useTempName, cancellationToken);
            }
            else
            {
                await ExecuteMoveAsync(fullPath, deduplicateStrategy, cancellationToken);
            }
        }

        protected async Task<CloudNode> ExecuteMoveAsync(string newFullPath, DeduplicateStrategy deduplicateStrategy, CancellationToken cancellationToken)
        {
            // The item must already be at newFullPath. Its index node, not its path, selects the
            // synced node.
            IFileSystemInfo moveNodeFileSystemInfo = fileSystemFacade.GetFileSystemInfo(newFullPath);
            FileInformation moveNodeFileHandleInformation = fileSystemFacade.GetFileInformationByFileInfo(moveNodeFileSystemInfo);
            SyncedNode syncedNode = syncedNodeRepository.GetNode(moveNodeFileHandleInformation.IndexNode);
            string newParentPath = Path.GetDirectoryName(newFullPath);
            IDirectoryInfo newParentDirectoryInfo = fileSystemFacade.GetDirectoryInfo(newParentPath);
            FileInformation newParentFileHandleInformation = fileSystemFacade.GetFileInformationByFileInfo(newParentDirectoryInfo);
            // The sync root has no synced node of its own. When the new parent is the root,
            // newParentSyncedNode stays null and CreateFileId receives a null key.
            ulong rootIndexNode = GetRootIndexNode();
            SyncedNode newParentSyncedNode = null;
            // Cancellation is checked once, after the local lookups and before the parent lookup
            // and the remote call.
            cancellationToken.ThrowIfCancellationRequested();
            if (newParentFileHandleInformation.IndexNode != rootIndexNode)
            {
                newParentSyncedNode = syncedNodeRepository.GetNode(newParentFileHandleInformation.IndexNode);
                // Any parent other than the root must already be synced; a missing record aborts
                // with a plain Exception before anything is sent.
                if (newParentSyncedNode == null)
                {
                    throw new Exception("Missing parent node in DB");
                }
            }

            // The source carries the synced node's last write-operation timestamp together with
            // its key.
            MoveToRequest request = new MoveToRequest
            {
                Source = CreateFileSyncId(syncedNode.Cloud.Key, syncedNode.Cloud.WriteOperationTimestamp),
                Destination = CreateFileId(newParentSyncedNode?.Cloud.Key),
                Strategy = deduplicateStrategy
            };
            // Retried only while ShouldRetry accepts the failure, which means only for a server
            // LockOnResource error.
            FileSyncResult<FileResult> moveToResult = await ExecuteWithRetryAsync(() =>
                filesSyncFeed.MoveTo(
                    syncUser.User.Account,
                    syncUser.User.Token,
                    request,
                    cancellationToken), cancellationToken);

            // This node is converted from the moved item's result. Its ParentKey and
            // WriteOperationTimestamp become the synced node's cloud parent and timestamp, and it
            // is what the method returns.
            CloudNode parentCloudNode = fileResultConverter.ToNode(moveToResult.Result);
            syncedNode.Local.ParentIndexNode = newParentFileHandleInformation.IndexNode;
            syncedNode.Cloud.ParentKey = parentCloudNode.ParentKey;
            syncedNode.Cloud.WriteOperationTimestamp = parentCloudNode.WriteOperationTimestamp;

            // Under MergeAlways the name in the result is cleaned and becomes the cloud name. With
            // useTempName the local name takes the same cleaned value; otherwise it is the file
            // name of newFullPath.
            if (deduplicateStrategy == DeduplicateStrategy.MergeAlways)
            {
                string cleanedName = NameCleaner.Clean(moveToResult.Result.Name);
                syncedNode.Cloud.Name = cleanedName;
                syncedNode.Local.Name = useTempName ? cleanedName : Path.GetFileName(newFullPath);
            }

            syncedNodeRepository.UpdateNode(syncedNode, true);
            // Hands the write-operations count from the move response to the base class.
            ProcessNewWriteOperationsCount(moveToResult.WriteOpsCount);
            return parentCloudNode;
        }
    }
}

/*
 * Deletes a node on the cloud by its cloud key and then drops its synced records. The delete
 * request carries the stored write timestamp as the id's expectation, and the call goes through
 * the retry helper. Local records are removed recursively only when the server reports success,
 * while the returned write-operations count is processed either way.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data.SyncFiles;
using Synchronizer.Core.Exceptions;
using Synchronizer.Core.Synchronization;
using Synchronizer.Drive;
using Synchronizer.FileSystem;
using Synchronizer.Storage.Contracts;
using QuareFen.Core.Contracts.Interfaces;

namespace Synchronizer.Core.Commands
{
    public class OutgoingDeleteByKeyCommand : OutgoingCommandBase
    {
        /// <summary>
        /// Cloud key of the node to delete; the node must already be in the synced database.
        /// </summary>
        private readonly string nodeKey;

        public OutgoingDeleteByKeyCommand(
            ISyncedNodeRepository syncedNodeRepository,
            IFileSystemFacade fileSystemFacade,
            IPendingNodeRepository pendingNodeRepository,
            IWriteOperationsCountRepository writeOperationsCountRepository,
            ILogger logger,
            ISyncUser syncUser,
            IFilesSync filesSyncFeed,
            IFileResultConverter fileResultConverter,
            string nodeKey)
            : base(syncedNodeRepository, fileSystemFacade, syncUser, logger, filesSyncFeed, pendingNodeRepository, writeOperationsCountRepository, fileResultConverter)
        {
            this.nodeKey = nodeKey;
        }

        public override string ToString()
        {
            return $"Delete file/directory on cloud by key '{nodeKey}'";
        }

        protected override async Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            var syncedNode = syncedNodeRepository.GetNode(nodeKey);

            if (syncedNode == null)
            {
                // Without a stored record there is no write timestamp to send, so the command
                // fails rather than deleting blindly.
                throw new SyncCommandException("Node to delete is not found in database");
            }

            var deleteRequest = new FileDeleteRequest
            {
                Id = CreateFileSyncId(nodeKey, syncedNode.Cloud.WriteOperationTimestamp)
            };

            var deleteResult = await ExecuteWithRetryAsync(() =>
                filesSyncFeed.Delete(syncUser.User.Account, syncUser.User.Token, deleteRequest, cancellationToken), cancellationToken);

            // A false result leaves the synced records in place.
            if (deleteResult.Result)
            {
                syncedNodeRepository.DeleteNodeRecursive(nodeKey);
            }

            // Runs even when the delete was refused.
            ProcessNewWriteOperationsCount(deleteResult.WriteOpsCount);
        }
    }
}

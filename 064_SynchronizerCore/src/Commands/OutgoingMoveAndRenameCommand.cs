/*
 * Moves a local node's cloud counterpart and then renames it to the local name. ExecuteCoreAsync
 * verifies the node is not spoiled and calls the inherited ExecuteMoveAsync with the Rename
 * deduplication strategy. It then passes the returned cloud node to ExecuteRenameAsync. That
 * method takes the new name from the last segment of the full path, reloads the synced record by
 * the returned key and calls RenameCloudCoreAsync with the useTempName flag.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SyncFiles;
using Synchronizer.Common;
using Synchronizer.Core.Data;
using Synchronizer.Core.Exceptions;
using Synchronizer.Core.NameAdjustment;
using Synchronizer.Core.Synchronization;
using Synchronizer.Drive;
using Synchronizer.FileSystem;
using Synchronizer.Storage.Contracts;
using QuareFen.Core.Contracts.Interfaces;

namespace Synchronizer.Core.Commands
{
    public class OutgoingMoveAndRenameCommand : OutgoingMoveCommand
    {
        public OutgoingMoveAndRenameCommand(ISyncedNodeRepository syncedNodeRepository, IFileSystemFacade fileSystemFacade, IPendingNodeRepository pendingNodeRepository,
            IWriteOperationsCountRepository writeOperationsCountRepository, ILogger logger, ISyncUser syncUser, IFilesSync filesSyncFeed, IFileResultConverter fileResultConverter,
            LocalNodeIdentifier nodeIdentifier, bool useTempName)
            : base(syncedNodeRepository, fileSystemFacade, pendingNodeRepository, writeOperationsCountRepository, logger, syncUser, filesSyncFeed, fileResultConverter,
                nodeIdentifier, useTempName)
        {
        }

        public override string ToString()
        {
            return $"Move and rename file/directory on cloud '{nodeIdentifier.FullPath}'";
        }

        protected override async Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            var fullPath = GetFullPathAndThrowIfSpoiled(nodeIdentifier);
            // The rename always follows the move and uses the node the move returned.
            var node = await ExecuteMoveAsync(fullPath, DeduplicateStrategy.Rename, cancellationToken);

            await ExecuteRenameAsync(fullPath, node, cancellationToken);
        }

        protected async Task ExecuteRenameAsync(string newFullPath, CloudNode node, CancellationToken cancellationToken)
        {
            var newCloudName = Path.GetFileName(newFullPath);
            // The record is read after the move so the rename works from its updated state.
            var syncedNode = syncedNodeRepository.GetNode(node.Key);
            await RenameCloudCoreAsync(newCloudName, syncedNode, useTempName, cancellationToken);
        }
    }
}

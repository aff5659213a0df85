/*
 * Resolves a rename conflict. The local item is moved to a path from IConflictPathGenerator, and
 * then the inherited RenameAsync renames the cloud node to match. The local move has to succeed
 * first, because RenameAsync reads the item at the new path. If the item is locked, it is recorded
 * as pending and the command stops without calling the cloud. After the rename, any CannotBeRead
 * pending entry for the original path is cleared. The base class is constructed with useTempName
 * false.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.BrivoVia.Contracts;
using Synchronizer.Common;
using Synchronizer.Core.Data;
using Synchronizer.Core.Synchronization;
using Synchronizer.Drive;
using Synchronizer.FileSystem;
using Synchronizer.Storage.Contracts;

namespace Synchronizer.Core.Commands
{
    public class OutgoingRenameConflictCommand : OutgoingRenameCommand
    {
        private readonly IConflictPathGenerator conflictPathGenerator;

        public OutgoingRenameConflictCommand(ISyncedNodeRepository syncedNodeRepository,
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
            return "Rename with conflict of file/directory on cloud '" + nodeIdentifier.FullPath + "'";
        }


        protected async override Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            string fullPath = GetFullPathAndThrowIfSpoiled(nodeIdentifier);
            // The directory attribute chooses the kind of local move and is also passed to the
            // conflict path generator.
            bool isDirectory = fileSystemFacade.GetFileSystemInfo(fullPath).Attributes.HasFlag(FileAttributes.Directory);
            string newFullPath = conflictPathGenerator.GetConflictPath(fullPath, isDirectory);

            // The synced node is read before the move. Its cloud key and name go into the pending
            // entries if the item turns out to be locked.
            SyncedNode syncedNodeToRename = syncedNodeRepository.GetNode(nodeIdentifier.IndexNode);
            if (!MoveFileOrDirectoryWithLockHandling(fullPath, newFullPath, isDirectory, syncedNodeToRename.Cloud.Key, nodeIdentifier.IndexNode, syncedNodeToRename.Cloud.Name, cancellationToken))
            {
                return;
            }
            // Sends the conflict path's file name to the cloud as the node's new name.
            await RenameAsync(newFullPath, cancellationToken);
            RemoveFromPendingLocalNode(fullPath, true);
        }
    }
}

/*
 * Resolves a local directory conflict by moving the directory aside to a generated conflict path
 * and creating it on the cloud from there. The synced record is looked up by index node, and a
 * missing record passes a null key and name to the move helper. Only a successful move clears the
 * pending local entry for the original path and calls ExecuteMakeDirectory on the conflict path
 * with the same index node.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Contracts;
using Synchronizer.Core.Data;
using Synchronizer.Core.Synchronization;
using Synchronizer.Drive;
using Synchronizer.FileSystem;
using Synchronizer.Storage.Contracts;
using QuareFen.Core.Contracts.Interfaces;

namespace Synchronizer.Core.Commands
{
    public class OutgoingConflictDirectoryCommand : OutgoingMakeDirectoryCommand
    {
        private readonly IConflictPathGenerator conflictPathGenerator;

        public OutgoingConflictDirectoryCommand(ISyncedNodeRepository syncedNodeRepository, IFileSystemFacade fileSystemFacade,
            IPendingNodeRepository pendingNodeRepository, IWriteOperationsCountRepository writeOperationsCountRepository, IFileResultConverter fileResultConverter, ILogger logger,
            ISyncUser syncUser, IFilesSync filesSyncFeed, IConflictPathGenerator conflictPathGenerator, LocalNodeIdentifier nodeIdentifier)
            : base(syncedNodeRepository, fileSystemFacade, pendingNodeRepository, writeOperationsCountRepository, logger, syncUser, filesSyncFeed, fileResultConverter, nodeIdentifier, false)
        {
            this.conflictPathGenerator = conflictPathGenerator;
        }

        public override string ToString()
        {
            return $"Create conflict directory '{nodeIdentifier.FullPath}'(with name postfix)";
        }

        protected override async Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            // Throws when the identified node no longer matches what is on disk, so nothing is
            // moved.
            var path = GetFullPathAndThrowIfSpoiled(nodeIdentifier);
            // The second argument marks the path as a directory, matching the file variant, which
            // passes false.
            var conflictPath = conflictPathGenerator.GetConflictPath(path, true);
            var nodeInSyncDb = syncedNodeRepository.GetNode(nodeIdentifier.IndexNode);
            if (MoveFileOrDirectoryWithLockHandling(path, conflictPath, true,
                nodeInSyncDb?.Cloud.Key, nodeIdentifier.IndexNode, nodeInSyncDb?.Cloud.Name, cancellationToken))
            {
                // The pending entry is cleared under the old path, which no longer exists after
                // the move.
                RemoveFromPendingLocalNode(path);
                await ExecuteMakeDirectory(conflictPath, nodeIdentifier.IndexNode, cancellationToken);
            }
        }
    }
}

/*
 * Resolves a local file conflict by moving the file to a generated conflict path and uploading it
 * from there as a new file. The synced record is looked up by index node, and a missing record
 * passes a null key and name to the move helper. The upload through the inherited UploadFileAsync
 * runs only if the move succeeded; otherwise the command ends without cloud changes.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Contracts;
using Synchronizer.Core.Data;
using Synchronizer.Core.Exceptions;
using Synchronizer.Core.Synchronization;
using Synchronizer.Drive;
using Synchronizer.FileSystem;
using Synchronizer.Storage.Contracts;
using QuareFen.Core.Contracts.Interfaces;

namespace Synchronizer.Core.Commands
{
    public class OutgoingConflictFileCommand : OutgoingUploadFileCommand
    {
        private readonly IConflictPathGenerator conflictPathGenerator;

        public OutgoingConflictFileCommand(ISyncedNodeRepository syncedNodeRepository, IUploadSessionRepository uploadSessionRepository,
            IFileSystemFacade fileSystemFacade, IPendingNodeRepository pendingNodeRepository, IWriteOperationsCountRepository writeOperationsCountRepository,
            IFileResultConverter fileResultConverter, ILogger logger, ISyncUser syncUser,
            IFilesSync filesSyncFeed, IHttpFileTransfer fileTransfer, ITempDirectory tempDirectory, IConflictPathGenerator conflictPathGenerator, LocalNodeIdentifier nodeIdentifier)
            : base(syncedNodeRepository, uploadSessionRepository, fileSystemFacade, pendingNodeRepository, writeOperationsCountRepository, fileResultConverter,
                logger, syncUser, filesSyncFeed, fileTransfer, tempDirectory, nodeIdentifier, false, null)
        {
            this.conflictPathGenerator = conflictPathGenerator;
        }

        public override string ToString()
        {
            return $"Conflict copy of file '{nodeIdentifier.FullPath}'";
        }

        protected override async Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            // Throws when the identified node no longer matches what is on disk, before any path
            // is generated.
            var path = GetFullPathAndThrowIfSpoiled(nodeIdentifier);

            var conflictPath = conflictPathGenerator.GetConflictPath(path, false);
            var nodeInSyncDb = syncedNodeRepository.GetNode(nodeIdentifier.IndexNode);
            if (MoveFileOrDirectoryWithLockHandling(path, conflictPath, false, nodeInSyncDb?.Cloud.Key, nodeIdentifier.IndexNode, nodeInSyncDb?.Cloud.Name, cancellationToken))
            {
                // Uploads under the conflict path but keeps the original index node, so the new
                // cloud file is tied to the same local file.
                await UploadFileAsync(conflictPath, nodeIdentifier.IndexNode, cancellationToken);
            }
        }
    }
}

/*
 * Deletes one local file or directory given by its full path, as a sync command. It looks the item
 * up through the file system facade, as a directory or a file depending on the flag. It throws a
 * not-found error if the item is absent. Otherwise it reads the item's index node and finds the
 * synced record for that index node. Then it hands the path, the record's cloud key and the index
 * node to DeleteLocalCore. The work runs synchronously and returns a completed task.
 */
using System.Threading;
using System.Threading.Tasks;
using Synchronizer.Core.Synchronization;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.Storage.Contracts;
using QuareFen.Core.Contracts.Interfaces;

namespace Synchronizer.Core.Commands
{
    public class IncomingDeleteLocalCommand : IncomingCommandBase
    {
        /// <summary>
        /// Chooses which facade lookup is used, so it must match the kind of item at fullPath; the
        /// existence check below is made on that lookup's result.
        /// </summary>
        private readonly bool isDirectory;

        private readonly string fullPath;

        public IncomingDeleteLocalCommand(
            ISyncedNodeRepository syncedNodeRepository,
            IFileSystemFacade fileSystemFacade,
            IPendingNodeRepository pendingNodeRepository,
            ILogger logger,
            ISyncUser syncUser,
            string fullPath,
            bool isDirectory)
            : base(
                syncedNodeRepository,
                fileSystemFacade,
                pendingNodeRepository,
                logger,
                syncUser,
                null,
                null)
        {
            this.isDirectory = isDirectory;
            this.fullPath = fullPath;
        }

        public override string ToString()
        {
            return $"Delete local file/directory '{fullPath}'";
        }

        protected override Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            IFileSystemInfo fileSystemInfo;
            if (isDirectory)
            {
                fileSystemInfo = fileSystemFacade.GetDirectoryInfo(fullPath);
            }
            else
            {
                fileSystemInfo = fileSystemFacade.GetFileInfo(fullPath);
            }

            // A missing item fails here, before any repository lookup and before the cancellation
            // check.
            if (!fileSystemInfo.Exists)
            {
                throw CreateNotFoundException(isDirectory, fullPath);
            }

            var fileInformation = fileSystemFacade.GetFileInformationByFileInfo(fileSystemInfo);
            var indexNode = fileInformation.IndexNode;
            // Null when the item was never recorded as synced; the cloud key handed on is then
            // null.
            var syncedNode = syncedNodeRepository.GetNode(indexNode);

            // The last point where cancellation stops the command; past it the deletion proceeds.
            cancellationToken.ThrowIfCancellationRequested();

            DeleteLocalCore(fullPath, syncedNode?.Cloud.Key, indexNode);

            return Task.CompletedTask;
        }
    }
}

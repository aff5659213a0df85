/*
 * Sends a local rename to the cloud. After confirming that the identifier still matches the item
 * on disk, RenameAsync reads the item at its current path, finds its synced node by index node and
 * passes the on-disk name to RenameCloudCoreAsync in the base class. RenameAsync is protected so
 * that OutgoingRenameConflictCommand can reuse it after moving an item to a conflict path.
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
using Synchronizer.Common.Extensions;
using Synchronizer.Core.Data;
using Synchronizer.Core.Synchronization;
using Synchronizer.Drive;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.Storage.Contracts;

namespace Synchronizer.Core.Commands
{
    public class OutgoingRenameCommand : OutgoingCommandBase
          
    {
        protected readonly LocalNodeIdentifier nodeIdentifier;
        /// <summary>
        /// Passed unchanged to RenameCloudCoreAsync; conflict subclasses set it to false.
        /// </summary>
        protected bool useTempName;

        public OutgoingRenameCommand(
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
            return "Rename file/directory on cloud '" + nodeIdentifier.FullPath + "'";
        }

        protected override Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            // Throws NodeSpoiledException if the item vanished or its index node or parent index
            // node changed.
            string fullPath = GetFullPathAndThrowIfSpoiled(nodeIdentifier);
            return RenameAsync(fullPath, cancellationToken);
        }

        /// <summary>
        /// Expects the item to already carry its new name at newFullPath; that name is what gets
        /// sent to the cloud.
        /// </summary>
        protected async Task RenameAsync(string newFullPath, CancellationToken cancellationToken)
        {
            IFileSystemInfo fileSystemInfo = fileSystemFacade.GetFileSystemInfo(newFullPath);
            // A FileNotFoundException without a message is thrown here even when the missing item
            // is a directory.
            if (fileSystemInfo.Exists == false)
                throw new FileNotFoundException();

            FileInformation fileInformation = fileSystemFacade.GetFileInformationByFileInfo(fileSystemInfo);
            // The lookup goes by index node because the path already holds the new name, which the
            // repository does not yet know.
            SyncedNode syncedNode = syncedNodeRepository.GetNode(fileInformation.IndexNode);
            await RenameCloudCoreAsync(fileSystemInfo.Name, syncedNode, useTempName, cancellationToken);
        }
    }
}

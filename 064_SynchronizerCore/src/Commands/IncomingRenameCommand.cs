/*
 * Applies a rename that arrived from the cloud to the matching local file or directory.
 * ExecuteCoreAsync finds the item's relative local path in the synced-node repository by cloud
 * key. RenameFileOrDirectory then builds a target path in the same parent folder, adjusts the name
 * for Windows and moves the item using the base class's lock handling. Only after a successful
 * move does it write the new names back to the repository. All work runs synchronously, and the
 * returned task is already complete.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using Synchronizer.Common;
using Synchronizer.Common.Extensions;
using Synchronizer.Core.NameAdjustment;
using Synchronizer.Core.Synchronization;
using Synchronizer.FileSystem;
using Synchronizer.Storage.Contracts;

namespace Synchronizer.Core.Commands
{
    public class IncomingRenameCommand : IncomingCommandBase
    {
        /// <summary>
        /// When true, the cloud name is first passed through GenerateTempName, so the local item
        /// gets a temporary name and the stored cloud name becomes that temporary name as well.
        /// </summary>
        private readonly bool useTempName;
        public IncomingRenameCommand(
            ISyncedNodeRepository syncedNodeRepository,
            IFileSystemFacade fileSystemFacade,
            IPendingNodeRepository pendingNodeRepository,
            ILogger logger,
            ISyncUser syncUser,
            WindowsFileNameAdjustment windowsAdjustment, 
            CloudNode cloudNode,
            bool useTempName)
            : base(
                syncedNodeRepository,
                fileSystemFacade,
                pendingNodeRepository,
                logger,
                syncUser,
                windowsAdjustment,
                cloudNode)
        {
            this.useTempName = useTempName;
        }

        public override string ToString()
        {
            return "Rename local file/directory '" + cloudNode.Name + "'";
        }

        protected override Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            string relativeLocalPath = syncedNodeRepository.GetRelativeLocalPath(cloudNode.Key);
            RenameFileOrDirectory(cloudNode, relativeLocalPath, cancellationToken);
            return Task.CompletedTask;
        }

        protected void RenameFileOrDirectory(CloudNode cloudNodeToRename, string relativeLocalPath, CancellationToken cancellationToken)
        {
            string originalLocalPath = Path.Combine(syncUser.RootPath, relativeLocalPath);

            // The source must still exist; otherwise a DirectoryNotFoundException or
            // FileNotFoundException matching the node type is thrown.
            if (!fileSystemFacade.FileOrDirectoryExists(originalLocalPath))
            {
                throw CreateNotFoundException(cloudNodeToRename.IsDirectory, originalLocalPath);
            }

            string directoryName = Path.GetDirectoryName(originalLocalPath);

            string localName = cloudNodeToRename.Name;
            if (useTempName)
                localName = localName.GenerateTempName();
            string newName = windowsAdjustment.AdjustNameIfUnsupportedForWindows(
                syncUser.RootPath, cloudNodeToRename.ParentKey, localName, cloudNodeToRename.IsDirectory);
            // Path.GetDirectoryName returns null for a root path, and the empty-string fallback
            // then makes the target just the new name.
            string newLocalPath = Path.Combine(directoryName ?? string.Empty, newName);


            // If the adjusted name contains a separator, the target lands in another folder. For
            // example, a name of "a\b" gives a parent of directoryName\a, which is not equal under
            // this case-sensitive comparison. In that case nothing is renamed.
            if (!string.Equals(Path.GetDirectoryName(newLocalPath), directoryName))
                return;

            // When the target already exists, no move is attempted and the existing item is handed
            // to ProcessExistingLocalPath by its relative path.
            if (fileSystemFacade.FileOrDirectoryExists(newLocalPath))
            {
                string newRelativePath = syncUser.GetRelativePath(newLocalPath);
                ProcessExistingLocalPath(cloudNode, newRelativePath);
                return;
            }

            SyncedNode syncedNodeToRename = syncedNodeRepository.GetNode(cloudNodeToRename.Key);
            // A false result means the item was locked and has been recorded as pending, so the
            // repository keeps its old names.
            if (!MoveFileOrDirectoryWithLockHandling(originalLocalPath, newLocalPath, cloudNodeToRename.IsDirectory, cloudNodeToRename.Key, syncedNodeToRename.Local.IndexNode, cloudNodeToRename.Name, cancellationToken))
            {
                return;
            }

            // Local.Name holds the Windows-adjusted name actually on disk, while Cloud.Name holds
            // the unadjusted, possibly temporary, name, so the two can differ.
            syncedNodeToRename.Local.Name = newName;
            syncedNodeToRename.Cloud.Name = localName; 
            syncedNodeRepository.UpdateNode(syncedNodeToRename, false);
        }
    }
}

/*
 * Applies a cloud-side move or rename to the local copy of a file or directory. ExecuteCoreAsync
 * can swap in a generated temp name and calls ExecuteMove. ExecuteMove computes the target path
 * adjusted for Windows and hands an occupied target to ProcessExistingLocalPath, then validates
 * the old path and the new parent. It moves the item with lock handling and, only if the move went
 * through, updates the synced record. All the work is synchronous, and the returned task is
 * already complete.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SyncFiles;
using Synchronizer.Common;
using Synchronizer.Common.Extensions;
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
    public class IncomingMoveCommand : IncomingCommandBase
    {
        private readonly bool useTempName;

        public IncomingMoveCommand(ISyncedNodeRepository syncedNodeRepository, IFileSystemFacade fileSystemFacade,
            IPendingNodeRepository pendingNodeRepository, ILogger logger, ISyncUser syncUser,
            WindowsFileNameAdjustment windowsAdjustment, CloudNode cloudNode, bool useTempName)
            : base(syncedNodeRepository, fileSystemFacade, pendingNodeRepository, logger, syncUser, windowsAdjustment, cloudNode)
        {
            this.useTempName = useTempName;
        }

        public override string ToString()
        {
            return $"Move local file/directory '{cloudNode.Name}'";
        }

        protected override Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            // With useTempName, the node is moved under a generated temp name instead of its real
            // cloud name, and that temp name is what gets stored as the cloud name.
            string cloudNodeName = useTempName ? cloudNode.Name.GenerateTempName() : cloudNode.Name;
            ExecuteMove(cloudNode.Key, cloudNode.ParentKey, cloudNodeName, cloudNode.IsDirectory, cancellationToken);
            return Task.CompletedTask;
        }

        protected void ExecuteMove(string nodeKey, string newParentKey, string newCloudName, bool isDirectory, CancellationToken cancellationToken)
        {
            // Despite its name, this value is used as a full path: it is tested on disk and
            // converted to a relative path below.
            var newPartialLocalPath = windowsAdjustment.GetFullPathAdjustedIfUnsupportedForWindows(syncUser.RootPath, newParentKey, newCloudName, isDirectory);
            // A collision at the target is checked before anything else and is reported for the
            // command's own cloudNode, not for nodeKey.
            if (fileSystemFacade.FileOrDirectoryExists(newPartialLocalPath))
            {
                string relativePath = syncUser.GetRelativePath(newPartialLocalPath);
                ProcessExistingLocalPath(cloudNode, relativePath);
                return;
            }

            string oldPartialLocalPath = syncedNodeRepository.GetRelativeLocalPath(nodeKey);
            // An empty relative path is rejected so the combined path can never be the sync root
            // itself.
            if (oldPartialLocalPath == string.Empty)
            {
                throw new SyncCommandException("Unexpected node relative path.");
            }

            string oldFullPath = Path.Combine(syncUser.RootPath, oldPartialLocalPath);
            if (!fileSystemFacade.FileOrDirectoryExists(oldFullPath))
            {
                throw CreateNotFoundException(isDirectory, oldFullPath);
            }

            // check parent exists at least
            if (newParentKey != null && syncedNodeRepository.GetNode(newParentKey) == null)
            {
                throw new SyncCommandException("Parent node for move command was not found");
            }

            // The new parent's index node is read before the move so it can be stored on the
            // record afterwards.
            var newPath = Path.GetDirectoryName(newPartialLocalPath);
            var parentInfo = fileSystemFacade.GetDirectoryInfo(newPath);


            var parentFileInfo = fileSystemFacade.GetFileInformationByFileInfo(parentInfo);
            var syncedNode = syncedNodeRepository.GetNode(nodeKey);

            // When the helper returns false, the synced record is left untouched.
            if (MoveFileOrDirectoryWithLockHandling(oldFullPath, newPartialLocalPath, isDirectory,
                nodeKey, syncedNode.Local.IndexNode, cloudNode.Name, cancellationToken))
            {
                // The local name takes the adjusted file name, which may differ from newCloudName
                // when the Windows adjustment changed it.
                syncedNode.Local.Name = Path.GetFileName(newPartialLocalPath);
                syncedNode.Cloud.Name = newCloudName;
                syncedNode.Cloud.ParentKey = newParentKey;
                syncedNode.Local.ParentIndexNode = parentFileInfo.IndexNode;
                syncedNodeRepository.UpdateNode(syncedNode, false);
            }
        }
    }
}

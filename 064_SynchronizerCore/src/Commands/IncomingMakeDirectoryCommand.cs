/*
 * Creates a local directory for a cloud directory and records the pair as synced. With useTempName
 * the directory is made under a generated temporary name on a copy of the cloud node. If the
 * target path already exists, it goes to ProcessExistingLocalPath and nothing is created.
 * Otherwise the directory is created, a synced node is stored, and any pending cloud entry for the
 * key is cleared.
 */
using QuareFen.Core.Contracts.Interfaces;
using Synchronizer.Common;
using Synchronizer.Common.Extensions;
using Synchronizer.Core.NameAdjustment;
using Synchronizer.Core.Synchronization;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.Storage.Contracts;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Synchronizer.Core.Commands
{
    public class IncomingMakeDirectoryCommand : IncomingCommandBase
    {
        private readonly bool useTempName;

        public IncomingMakeDirectoryCommand(ISyncedNodeRepository syncedNodeRepository, IFileSystemFacade fileSystemFacade, IPendingNodeRepository pendingNodeRepository, ILogger logger, ISyncUser syncUser, WindowsFileNameAdjustment windowsAdjustment, CloudNode cloudNode, bool useTempName) : base(syncedNodeRepository, fileSystemFacade, pendingNodeRepository, logger, syncUser, windowsAdjustment, cloudNode)
        {
            this.useTempName = useTempName;
        }

        public override string ToString()
        {
            // Describes the path under the real cloud name, not the temporary or adjusted one.
            string relativePath = Path.Combine(syncedNodeRepository.GetRelativeLocalPath(cloudNode.ParentKey), cloudNode.Name);
            return $"Make local directory relativePath: '{relativePath}'";
        }

        protected override Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            CloudNode nodeToUse = cloudNode;

            if (useTempName)
            {
                string tempName = cloudNode.Name.GenerateTempName();

                // Works on a copy so the held cloudNode keeps its real name.
                nodeToUse = cloudNode.Copy();

                nodeToUse.Name = tempName;
            }

            // The parent key comes from the held node, while the name may be the temporary one.
            string unadjustedPath = windowsAdjustment.GetFullPathAdjustedIfUnsupportedForWindows(syncUser.RootPath, cloudNode.ParentKey, nodeToUse.Name, true);

            if (fileSystemFacade.FileOrDirectoryExists(unadjustedPath))
            {
                string localRelativePath = syncUser.GetRelativePath(unadjustedPath);

                ProcessExistingLocalPath(nodeToUse, localRelativePath);

                return Task.CompletedTask;
            }

            IDirectoryInfo directoryInfo = fileSystemFacade.CreateDirectory(unadjustedPath);

            SyncedNode syncedNode = CreateSyncedNode(nodeToUse, directoryInfo);

            // Makes the stored local name match the temporary name actually used on disk.
            if (useTempName)
            {
                syncedNode.Local.Name = nodeToUse.Name;
            }

            syncedNodeRepository.InsertOrReplaceNode(syncedNode);

            // The pending cloud entry is removed only after the synced node is stored.
            pendingNodeRepository.DeletePendingCloudNode(syncedNode.Cloud.Key);

            return Task.CompletedTask;
        }
    }
}

/*
 * Creates a cloud directory for a local directory and links the two in the synced-node store. The
 * parent is found by index node: the sync root maps to a null cloud parent key, and any other
 * parent must already have a synced record or SyncCommandException is thrown. The mkdir request
 * fails if the name exists and may use a temporary name. After success, any old record for the
 * same local index node is deleted recursively and the new one inserted, then pending local state
 * for the path is cleared and the write count checked.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SyncFiles;
using Synchronizer.Common;
using Synchronizer.Core.Data;
using Synchronizer.Core.Exceptions;
using Synchronizer.Core.Synchronization;
using Synchronizer.Drive;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.Storage.Contracts;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Synchronizer.Core.Commands
{
    public class OutgoingMakeDirectoryCommand : OutgoingCommandBase
    {
        protected readonly bool useTempName;
        protected readonly LocalNodeIdentifier nodeIdentifier;

        public OutgoingMakeDirectoryCommand(ISyncedNodeRepository syncedNodeRepository,
            IFileSystemFacade fileSystemFacade,
            IPendingNodeRepository pendingNodeRepository,
            IWriteOperationsCountRepository writeOperationsCountRepository,
            ILogger logger,
            ISyncUser syncUser,
            IFilesSync filesSyncFeed,
            IFileResultConverter fileResultConverter,
            LocalNodeIdentifier nodeIdentifier,
            bool useTempName
        ) : base(syncedNodeRepository, fileSystemFacade, syncUser, logger, filesSyncFeed, pendingNodeRepository, writeOperationsCountRepository, fileResultConverter)
        {
            this.nodeIdentifier = nodeIdentifier;
            this.useTempName = useTempName;
        }

        public override string ToString()
        {
            return $"Create new directory on cloud '{nodeIdentifier.FullPath}'";
        }

        protected override Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            // The path is resolved and checked before any cloud call is made.
            string newDirectoryPath = GetFullPathAndThrowIfSpoiled(nodeIdentifier);

            return ExecuteMakeDirectory(newDirectoryPath, nodeIdentifier.IndexNode, cancellationToken);
        }

        protected async Task ExecuteMakeDirectory(string newDirectoryPath, ulong directoryIndexNode, CancellationToken cancellationToken)
        {
            IFileSystemInfo directoryInformation = fileSystemFacade.GetFileSystemInfo(newDirectoryPath);

            FileInformation parentDirectoryInformation = GetParentFileHandleInformation(newDirectoryPath);
            ulong rootIndexNode = GetRootIndexNode();

            SyncedNode parentNode = null;
            // Compares index nodes rather than paths, so the root is recognised regardless of how
            // its path is spelled.
            bool isParentRootNode = parentDirectoryInformation.IndexNode == rootIndexNode;
            if (!isParentRootNode)
            {
                parentNode = syncedNodeRepository.GetNode(parentDirectoryInformation.IndexNode);
                if (parentNode == null)
                {
                    throw new SyncCommandException("Missing parent node in DB");
                }
            }

            // The old record is only looked up here. It is deleted after the cloud call succeeds,
            // so a failed mkdir leaves it in place.
            SyncedNode oldNode = syncedNodeRepository.GetNode(directoryIndexNode);
            bool oldNodeExisting = oldNode != null;

            // The local directory name is sent, made temporary when requested, and given the
            // directory postfix.
            string cloudName = GetCloudName(directoryInformation.Name, useTempName, true);
            var mkDirRequest = new MkDirRequest
            {
                Name = cloudName,
                Parent = CreateFileId(parentNode?.Cloud.Key),
                Strategy = DeduplicateStrategy.FailIfExists
            };

            FileSyncResult<FileResult> response = await ExecuteWithRetryAsync(() => filesSyncFeed.Mkdir(syncUser.User.Account, syncUser.User.Token, mkDirRequest, cancellationToken), cancellationToken);

            CloudNode cloudNode = fileResultConverter.ToNode(response.Result);

            if (oldNodeExisting)
            {
                // Recursive deletion by the old cloud key also drops records of its children
                // before the new node is inserted.
                syncedNodeRepository.DeleteNodeRecursive(oldNode.Cloud.Key);
            }

            SyncedNode newNode = CreateSyncedNode(cloudNode, directoryInformation);

            if (useTempName)
            {
                // The local name stores the cleaned form of the name that was actually sent.
                newNode.Local.Name = NameCleaner.Clean(cloudName);
            }

            syncedNodeRepository.InsertNode(newNode);

            RemoveFromPendingLocalNode(newDirectoryPath, false);

            ProcessNewWriteOperationsCount(response.WriteOpsCount);
        }

        /// <summary>
        /// Gets the handle information of the directory containing newDirectoryPath, whose index
        /// node decides between root and a synced parent.
        /// </summary>
        private FileInformation GetParentFileHandleInformation(string newDirectoryPath)
        {
            string parentDirectoryPath = Path.GetDirectoryName(newDirectoryPath);
            IDirectoryInfo parentDirectoryInformation = fileSystemFacade.GetDirectoryInfo(parentDirectoryPath);

            return fileSystemFacade.GetFileInformationByFileInfo(parentDirectoryInformation);
        }
    }
}

/*
 * Shared helpers for commands that push local changes to the cloud service. They build FileSyncId
 * and FileId values from a cloud key and the user's account, and read the index node of the sync
 * root. They also check the write-operation counts the service returns against the shared sync
 * context. RenameCloudCoreAsync sends a fail-if-exists rename, stores the cleaned returned name on
 * both sides, and remembers the intended name when a temporary name was used.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SyncFiles;
using Synchronizer.Common;
using Synchronizer.Common.Extensions;
using Synchronizer.Core.Synchronization;
using Synchronizer.Drive;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Synchronizer.Core.Commands
{
    public abstract class OutgoingCommandBase : SyncCommandBase
    {
        protected readonly IFileResultConverter fileResultConverter;
        protected readonly IFilesSync filesSyncFeed;
        protected readonly IWriteOperationsCountRepository writeOperationsCountRepository;

        protected OutgoingCommandBase(ISyncedNodeRepository syncedNodeRepository, IFileSystemFacade fileSystemFacade, ISyncUser syncUser, ILogger logger, IFilesSync filesSyncFeed, IPendingNodeRepository pendingNodeRepository, IWriteOperationsCountRepository writeOperationsCountRepository, IFileResultConverter fileResultConverter) : base(syncedNodeRepository, fileSystemFacade, pendingNodeRepository, logger, syncUser)
        {
            this.fileResultConverter = fileResultConverter;
            this.filesSyncFeed = filesSyncFeed;
            this.writeOperationsCountRepository = writeOperationsCountRepository;
        }

        /// <summary>
        /// Gives the file-system index node of the sync root folder, so callers can tell by index
        /// node whether a parent is the root.
        /// </summary>
        protected ulong GetRootIndexNode()
        {
            IFileSystemInfo rootDirectory = fileSystemFacade.GetFileSystemInfo(syncUser.RootPath);

            FileInformation rootNodeInformation = fileSystemFacade.GetFileInformationByFileInfo(rootDirectory);

            return rootNodeInformation.IndexNode;
        }

        /// <summary>
        /// The expected timestamp is sent with the key. It may be null.
        /// </summary>
        protected FileSyncId CreateFileSyncId(string cloudKey, long? expectedWriteOperationTimestamp)
        {
            return new FileSyncId
            {
                Key = cloudKey,
                Account = syncUser.User.Account,
                ExpectedWriteOpTimestamp = expectedWriteOperationTimestamp
            };
        }

        protected FileId CreateFileId(string cloudKey)
        {
            return new FileId
            {
                Key = cloudKey,
                Account = syncUser.User.Account
            };
        }

        /// <summary>
        /// Counts must rise by exactly one per write. With a last count of 41, a new count of 42 is
        /// stored, while 44 sets the flag. Once the flag is set, every later count is ignored and
        /// LastWriteOperationsCount stays at the last consecutive value.
        /// </summary>
        protected void ProcessNewWriteOperationsCount(long newWriteOperationsCount)
        {
            if (!syncContext.IncorrectWriteOperationsCountEncountered)
            {
                if (syncContext.LastWriteOperationsCount + 1 != newWriteOperationsCount)
                {
                    syncContext.IncorrectWriteOperationsCountEncountered = true;
                }
                else
                {
                    syncContext.LastWriteOperationsCount = newWriteOperationsCount;
                }
            }
        }

        protected async Task RenameCloudCoreAsync(string newName, SyncedNode syncedNode, bool useTempName, CancellationToken cancellationToken)
        {
            string fileTempName = GetCloudName(newName, useTempName, syncedNode.IsDirectory);

            var request = new FileRenameRequest
            {
                Id = CreateFileSyncId(syncedNode.Cloud.Key, syncedNode.Cloud.WriteOperationTimestamp),
                NewName = fileTempName,
                Strategy = DeduplicateStrategy.FailIfExists
            };

            // The rename call runs through ExecuteWithRetryAsync, and the request is built once,
            // outside the retried lambda.
            FileSyncResult<FileResult> result = await ExecuteWithRetryAsync(() => filesSyncFeed.Rename(syncUser.User.Account, syncUser.User.Token, request, cancellationToken), cancellationToken);

            // The name returned by the service, after cleaning, becomes both the local and cloud
            // name, so the record follows what the service stored.
            string cleanedName = NameCleaner.Clean(result.Result.Name);

            syncedNode.Local.Name = cleanedName;
            syncedNode.Cloud.Name = cleanedName;
            syncedNode.Cloud.WriteOperationTimestamp = result.Result.WriteOpTimestamp;
            syncedNodeRepository.UpdateNode(syncedNode, false);

            if (useTempName)
            {
                // Maps the local index node to the final name it should get once the temporary
                // name is replaced.
                syncContext.RenamedToTempOnCloudLocalNodes.Add(syncedNode.Local.IndexNode, newName);
            }

            // The write count is checked only after the record has been updated.
            ProcessNewWriteOperationsCount(result.WriteOpsCount);
        }

        /// <summary>
        /// The temporary name is generated first and the directory postfix is added afterwards, so
        /// the postfix always ends the name.
        /// </summary>
        protected string GetCloudName(string name, bool useTempName, bool isDirectory)
        {
            string resultName = useTempName ? name.GenerateTempName() : name;

            return NameCleaner.AddPostfixIfDirectory(resultName, isDirectory);
        }
    }
}

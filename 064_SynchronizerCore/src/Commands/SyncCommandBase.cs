/*
 * Provides the shared base for synchronization commands. ExecuteAsync stores the CommandsContext,
 * runs the derived ExecuteCoreAsync, logs failures, and converts any exception accepted by
 * IsSynchronizationSafeException into AnotherSyncRequestedException. Helpers build local and
 * synced node records from file-system info and confirm that a LocalNodeIdentifier still points at
 * the same item. They also move items while turning lock failures into pending-node records and
 * wrap cloud calls in exponential-backoff retry. Pending bookkeeping uses two stores: local
 * entries keyed by relative path and cloud entries keyed by cloud key.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using NativeWrappers.FileOperation.Exceptions;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SyncFiles;
using OfficeSuite.BrivoVia.Exceptions;
using Synchronizer.Common;
using Synchronizer.Common.Extensions;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.FileSystem.Extensions;
using Synchronizer.Storage.Contracts;
using Synchronizer.Core.Exceptions;
using Synchronizer.Core.Extensions;
using Synchronizer.FileSystem;
using Synchronizer.Core.Synchronization;
using Synchronizer.Core.Data;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using Synchronizer.Drive;

namespace Synchronizer.Core.Commands
{
    public abstract class SyncCommandBase : ISyncCommand
    {
        protected readonly ISyncedNodeRepository syncedNodeRepository;
        protected readonly IFileSystemFacade fileSystemFacade;
        protected readonly ISyncUser syncUser;
        protected readonly ILogger logger;
        protected readonly IPendingNodeRepository pendingNodeRepository;
        /// <summary>
        /// Assigned by ExecuteAsync just before ExecuteCoreAsync runs, so derived code can read it
        /// only during execution; it keeps the context of the latest run.
        /// </summary>
        protected CommandsContext syncContext;

        protected SyncCommandBase(
            ISyncedNodeRepository syncedNodeRepository,
            IFileSystemFacade fileSystemFacade,
            IPendingNodeRepository pendingNodeRepository,
            ILogger logger,
            ISyncUser syncUser)
        {
            this.syncedNodeRepository = syncedNodeRepository;
            this.fileSystemFacade = fileSystemFacade;
            this.pendingNodeRepository = pendingNodeRepository;
            this.syncUser = syncUser;
            this.logger = logger;
        }

        public async Task ExecuteAsync(CommandsContext context, CancellationToken cancellationToken)
        {
            try
            {
                syncContext = context;
                await ExecuteCoreAsync(cancellationToken);
            }
            catch (UnauthorizedAccessException ex)
            {
                // This type is caught before the general filter, so it is always logged and
                // rethrown as is, never wrapped.
                logger.LogWarn("UnauthorizedAccessException during execution of command " + ToString(), ex);
                throw;
            }
            catch (Exception ex) when (ex.IsSynchronizationSafeException())
            {
                logger.LogWarn("Exception during execution of command " + ToString(), ex);
                // Wrapping asks the caller to schedule another sync pass. Exceptions the filter
                // rejects propagate without being logged here.
                throw new AnotherSyncRequestedException("Exception during execution of command " + ToString(), ex);
            }
        }

        public abstract override string ToString();

        protected abstract Task ExecuteCoreAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Builds a synced node from a cloud node and an on-disk item, using a copy of the cloud
        /// node.
        /// </summary>
        protected SyncedNode CreateSyncedNode(CloudNode cloudDriveNode, IFileSystemInfo fileSystemInfo)
        {
            LocalNode localNode = CreateLocalNode(fileSystemInfo);

            // Sizes must match. For example, a local length of 1024 against a cloud size of 2048
            // throws NodeSpoiledException. Directories always have local size 0, so they pass only
            // against a cloud size of 0.
            if (localNode.Size != cloudDriveNode.Size)
            {
                throw new NodeSpoiledException(string.Format("Local node size {0} is different from cloud's {1} for name {2}", localNode.Size, cloudDriveNode.Size, localNode.Name));
            }

            return new SyncedNode(cloudDriveNode.Copy(), localNode);
        }

        /// <summary>
        /// The local node is identified by the item's index node and volume. Its parent is whatever
        /// directory currently contains the full path.
        /// </summary>
        protected LocalNode CreateLocalNode(IFileSystemInfo fileSystemInfo)
        {
            string fullPath = fileSystemFacade.GetFullPath(fileSystemInfo);
            IDirectoryInfo parentDirectoryInfo = fileSystemFacade.GetDirectoryInfo(Path.GetDirectoryName(fullPath));
            FileInformation parentFileHandleInformation = fileSystemFacade.GetFileInformationByFileInfo(parentDirectoryInfo);

            FileInformation fileHandleInformation = fileSystemFacade.GetFileInformationByFileInfo(fileSystemInfo);
            bool isDirectory = (fileSystemInfo.Attributes.HasFlag(FileAttributes.Directory));
            LocalNode localNode =
                new LocalNode(fileHandleInformation.IndexNode, fileHandleInformation.Volume, isDirectory)
                {
                    Name = fileSystemInfo.Name,
                    ParentIndexNode = parentFileHandleInformation.IndexNode,
                    ParentVolume = parentFileHandleInformation.Volume,
                    Modified = fileSystemInfo.LastWriteTimeUtc,
                    Created = fileSystemInfo.CreationTimeUtc,
                    Size = fileSystemInfo is IFileInfo ? ((IFileInfo)fileSystemInfo).Length : 0

                };
            return localNode;
        }

        protected string GetFullPathAndThrowIfSpoiled(LocalNodeIdentifier localNodeIdentifier)
        {
            string fullPath = localNodeIdentifier.FullPath;
            // When a different parent name is allowed, the path is rebuilt from the root, the
            // parent's stored relative path and the item's name. This follows a renamed parent:
            // for example, Root\Old\a.txt becomes Root\New\a.txt if the parent is now recorded at
            // New.
            if (localNodeIdentifier.AllowDifferentParentName)
            {
                SyncedNode parentSyncedNode = syncedNodeRepository.GetNode(localNodeIdentifier.ParentIndexNode);
                string parentLocalPath = syncedNodeRepository.GetRelativeLocalPath(parentSyncedNode.Cloud.Key);
                string name = Path.GetFileName(fullPath);

                // Path.GetFileName returns null only for a null path, so this rejects a missing
                // FullPath.
                if (name == null)
                {
                    throw new ArgumentException("Invalid path", nameof(fullPath));
                }

                fullPath = Path.Combine(syncUser.RootPath, parentLocalPath, name);
            }

            // Validation runs on the path that is returned, including a rebuilt one.
            ThrowIfNodeIdentifierIsSpoiled(localNodeIdentifier, fullPath);
            return fullPath;
        }

        /// <summary>
        /// Three checks run in order: the item exists, its index node matches, and its parent's
        /// index node matches. The first failure throws NodeSpoiledException.
        /// </summary>
        private void ThrowIfNodeIdentifierIsSpoiled(LocalNodeIdentifier localNodeIdentifier, string fullPath)
        {
            if (!fileSystemFacade.GetFileSystemInfo(fullPath).Exists)
            {
                throw new NodeSpoiledException("File / directory disappeared");
            }

            FileInformation fileHandleInformation = fileSystemFacade.GetFileInformationByPath(fullPath, true);
            if (fileHandleInformation.IndexNode != localNodeIdentifier.IndexNode)
            {
                throw new NodeSpoiledException("Node's index was unexpectedly changed");
            }

            string parentFullPath = Path.GetDirectoryName(fullPath);
            FileInformation actualParentFileHandleInformation = fileSystemFacade.GetFileInformationByPath(parentFullPath, true);
            if (actualParentFileHandleInformation.IndexNode != localNodeIdentifier.ParentIndexNode)
            {
                throw new NodeSpoiledException("Node's parent was unexpectedly changed");
            }
        }

        /// <summary>
        /// Upserts a local pending entry with reason CannotBeRead for the path. When a cloud key is
        /// known, it also upserts a cloud pending entry with reason NotAccessible for that key.
        /// </summary>
        protected void AddToPendingLocked(string fullPath, LockedNodeData lockedNodeData)
        {
            string localRelativePath = syncUser.GetRelativePath(fullPath);
            string name = Path.GetFileName(fullPath);

            logger.LogInfo($"File {fullPath} is locked - adding/updating to pending");

            PendingLocalNode pendingNodeExists = pendingNodeRepository.GetPendingLocalNode(localRelativePath);
            if (pendingNodeExists != null)
            {
                UpdatePendingLockedNode(lockedNodeData, pendingNodeExists);
            }
            else
            {
                // The synced node is looked up only to link its cloud key; an item that was never
                // synced gets a null key.
                SyncedNode syncedNode = syncedNodeRepository.GetNodeByRelativeLocalPath(localRelativePath);

                PendingLocalNode pendingNode = new PendingLocalNode()
                {
                    Name = name,
                    LocalRelativePath = localRelativePath,
                    SyncedCloudKey = syncedNode?.Cloud.Key,
                    OnlyReadAccessRequired = lockedNodeData.OnlyReadAccessRequired,
                    LocalIndexNode = lockedNodeData.IndexNode,
                    Reason = PendingLocalReason.CannotBeRead,
                    IsErrorResolved = false
                };
                pendingNodeRepository.Insert(pendingNode);
            }

            // Without a cloud key there is nothing to record on the cloud side.
            if (lockedNodeData.Key != null)
            {
                PendingCloudNode pendingNodeByCloudKey = pendingNodeRepository.GetPendingCloudNode(lockedNodeData.Key);
                if (pendingNodeByCloudKey != null)
                {
                    pendingNodeByCloudKey.Reason = PendingCloudReason.NotAccessible;
                    // An existing cloud entry is reset to unresolved and its size cleared,
                    // whatever state it had before.
                    pendingNodeByCloudKey.Size = null;
                    pendingNodeByCloudKey.IsErrorResolved = false;
                    pendingNodeByCloudKey.Name = name;
                }
                else
                {
                    pendingNodeByCloudKey = new PendingCloudNode
                    {
                        Name = name,
                        CloudNodeKey = lockedNodeData.Key,
                        NotAccessibleLocalRelativePath = localRelativePath,
                        Reason = PendingCloudReason.NotAccessible,
                        Size = null,
                        IsErrorResolved = false
                    };
                }

                // InsertOrReplace covers both the updated entry and the newly created one.
                pendingNodeRepository.InsertOrReplace(pendingNodeByCloudKey);
            }
        }

        protected void RemoveFromPendingLocalNode(string fullPath, bool onlyLocked = false)
        {
            string localRelativePath = syncUser.GetRelativePath(fullPath);
            // When onlyLocked is true, only CannotBeRead entries are deleted, so entries for the
            // same path with other reasons survive; otherwise every local entry for the path goes.
            if (onlyLocked)
            {
                pendingNodeRepository.DeletePendingLocalNodeWithReason(localRelativePath, PendingLocalReason.CannotBeRead);
            }
            else
            {
                pendingNodeRepository.DeletePendingLocalNode(localRelativePath);
            }

        }

        /// <summary>
        /// Returns true once the item has been moved and the lock-related pending entries for it
        /// have been cleared. Returns false when a lock blocked the move, after recording pending
        /// entries for the original path. Other exceptions propagate.
        /// </summary>
        protected bool MoveFileOrDirectoryWithLockHandling(
            string fullPath,
            string newFullPath,
            bool isDirectory,
            string key,
            ulong indexNode,
            string cloudName,
            CancellationToken cancellationToken)
        {
            // Cancellation is checked only before the move; a move that has started is not
            // interrupted.
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                if (isDirectory)
                {
                    fileSystemFacade.MoveDirectory(fullPath, newFullPath);
                }
                else
                {
                    fileSystemFacade.MoveFile(fullPath, newFullPath);
                }
                // A lock recorded earlier would be keyed by the old path, so that path's entry is
                // cleared once the move succeeds.
                RemoveFromPendingLocalNode(fullPath, true);
                // The cloud-side NotAccessible entry is cleared only when a key is available.
                if (key != null)
                    pendingNodeRepository.DeletePendingCloudNodeWithReason(key, PendingCloudReason.NotAccessible);
            }
            catch (IOException ex) when (ex.IsFileLocked())
            {
                // A locked file during a plain file move surfaces as an IOException.
                AddToPendingLocked(fullPath, new LockedNodeData(key, indexNode, cloudName, false));
                return false;
            }
            catch (ShellOperationException ex) when (ex.IsSharingViolation())
            {
                AddToPendingLocked(fullPath, new LockedNodeData(key, indexNode, cloudName, false));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only builds the exception and returns it; the caller decides whether to throw it.
        /// </summary>
        protected IOException CreateNotFoundException(bool isDirectory, string path)
        {
            IOException exception;

            if (isDirectory)
            {
                exception = new DirectoryNotFoundException($"Directory '{path}' not found");
            }
            else
            {
                exception = new FileNotFoundException($"File '{path}' not found");
            }

            return exception;
        }

        protected async Task<TResult> ExecuteWithRetryAsync<TResult>(
            Func<Task<TResult>> operation,
            CancellationToken cancellationToken)
        {
            // A fresh strategy is created for every call, so no retry state carries over between
            // operations.
            RetryExponentialBackoffStrategy retryStrategy = new RetryExponentialBackoffStrategy();
            return await retryStrategy.ExecuteWithRetryAsync(operation, ShouldRetry, cancellationToken);
        }

        protected bool ShouldRetry(Exception ex)
        {
            // Only a ServerCodeErrorException with the LockOnResource code is retried; any other
            // type or code fails immediately.
            if (ex is ServerCodeErrorException serverCodeErrorException)
            {
                return serverCodeErrorException.Code == ServerCodeErrorException.ApiErrorCode.LockOnResource;
            }
            return false;
        }

        /// <summary>
        /// OnlyReadAccessRequired can only be lowered here. For example, an entry with true updated
        /// with false becomes false, while an entry with false updated with true stays false.
        /// </summary>
        private void UpdatePendingLockedNode(LockedNodeData lockedNodeData, PendingLocalNode nodeToOverwrite)
        {
            nodeToOverwrite.Reason = PendingLocalReason.CannotBeRead;
            nodeToOverwrite.LocalIndexNode = lockedNodeData.IndexNode;
            if (lockedNodeData.OnlyReadAccessRequired == false)
            {
                //to be sure that this is not overwritten by onlyLocked node
                nodeToOverwrite.OnlyReadAccessRequired = false;
            }
            nodeToOverwrite.IsErrorResolved = false;
            pendingNodeRepository.Update(nodeToOverwrite);
        }

        /// <summary>
        /// Any exception is logged and swallowed, so callers cannot tell whether the file was
        /// actually removed.
        /// </summary>
        protected void DeleteFileSafely(string filePath)
        {
            try
            {
                fileSystemFacade.DeleteFile(filePath);
            }
            catch (Exception ex)
            {
                logger.LogError($"Failed to deleted: {filePath}", ex);
                //just continue
            }
        }
    }
}

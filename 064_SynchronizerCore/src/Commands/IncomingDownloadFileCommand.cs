/*
 * Downloads one cloud file into the user's local sync root and records it as synced.
 * ExecuteCoreAsync hands the command's node to DownloadFileCoreAsync. That method checks free
 * space, asks the files-sync feed (with retry) for a download URL, and may first remove a local
 * file that the download replaces. It then downloads into a temp file and places it at the
 * destination through CopyOrMoveTempAndUpdateMetadata, which writes the synced-node record and
 * clears pending entries. Lack of space, whether found before the download or while writing, goes
 * to AddToPending, and the temp file is deleted in a finally block on every path once the space
 * check passes.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SyncFiles;
using Synchronizer.Common;
using Synchronizer.Core.Data;
using Synchronizer.Core.Enums;
using Synchronizer.Core.Exceptions;
using Synchronizer.Core.NameAdjustment;
using Synchronizer.Core.Synchronization;
using Synchronizer.Drive;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Extensions;
using Synchronizer.FileSystem.FilesHashing;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using QuareFen.Core.Contracts.Interfaces;

namespace Synchronizer.Core.Commands
{
    /// <summary>
    /// Exposes Size and Direction through IFileTransferCommand; isRecreate and isReplace decide how
    /// the local path is derived and whether another synced node is removed before the download.
    /// </summary>
    public class IncomingDownloadFileCommand : IncomingCommandBase, IFileTransferCommand
    {
        protected readonly IFilesSync filesSyncFeed;
        private readonly IHttpFileTransfer fileTransfer;
        /// <summary>
        /// Cloud key of the synced node being replaced; it is read only when isReplace is set and
        /// the downloaded key has no stored record.
        /// </summary>
        private readonly string replacedFileCloudKey;
        private readonly ChecksumCalculator checksumCalculator;
        private readonly ITempDirectory tempDirectory;
        private readonly bool isReplace;
        private readonly bool isRecreate;

        public IncomingDownloadFileCommand(ISyncedNodeRepository syncedNodeRepository,
            IFileSystemFacade fileSystemFacade,
            IPendingNodeRepository pendingNodeRepository,
            ILogger logger,
            ISyncUser syncUser,
            IFilesSync filesSyncFeed,
            IHttpFileTransfer fileTransfer,
            CloudNode cloudNode,
            bool isRecreate,
            bool isReplace,
            string replacedFileCloudKey,
            ITempDirectory tempDirectory,
            WindowsFileNameAdjustment windowsAdjustment,
            ChecksumCalculator checksumCalculator)
            : base(syncedNodeRepository, fileSystemFacade, pendingNodeRepository, logger, syncUser, windowsAdjustment, cloudNode)
        {
            this.fileTransfer = fileTransfer;
            this.isRecreate = isRecreate;
            this.isReplace = isReplace;
            this.replacedFileCloudKey = replacedFileCloudKey;
            this.filesSyncFeed = filesSyncFeed;
            this.checksumCalculator = checksumCalculator;
            this.tempDirectory = tempDirectory;
        }

        /// <summary>
        /// Reports the raw cloud size, which can differ from the space DownloadFileCoreAsync asks
        /// the helper to check, since that helper also receives the stored node.
        /// </summary>
        public long Size => cloudNode.Size;

        public FileTransferDirection Direction => FileTransferDirection.Download;

        public override string ToString()
        {
            return $"Download file '{cloudNode.Name}'";
        }

        protected override Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            // Pairs the user's account with the cloud key of this command's node.
            var fileId = new FileId
            {
                Account = syncUser.User.Account,
                Key = cloudNode.Key
            };
            return DownloadFileCoreAsync(cloudNode, fileId, cancellationToken);
        }

        /// <summary>
        /// Reads key, size and timestamps from downloadCloudNode, but the replace and occupied-path
        /// branches use the field cloudNode; from ExecuteCoreAsync both are the same object.
        /// </summary>
        protected async Task DownloadFileCoreAsync(CloudNode downloadCloudNode, FileId fileId, CancellationToken cancellationToken)
        {
            // Both lookups happen before any file work, so later branches compare against the
            // state before the download; a null storedNode means the file has no synced record
            // yet.
            var storedNode = syncedNodeRepository.GetNode(downloadCloudNode.Key);
            var pendingCloudNode = pendingNodeRepository.GetPendingCloudNode(downloadCloudNode.Key);

            string syncUserRoot = fileSystemFacade.GetPathRoot(syncUser.RootPath);
            long requiredSize = FileTransferSizeHelper.GetRequiredSizeForDownload(downloadCloudNode.Size, storedNode);
            // When the space check fails, the method skips the server call and the temp file and
            // only records the node as pending.
            if (fileSystemFacade.HasEnoughSpace(syncUserRoot, requiredSize))
            {
                // Asks the server to expect the newer of the stored and incoming write timestamps,
                // e.g. stored 120 and incoming 100 gives 120; with no stored node the lifted
                // comparison is false, so the incoming value is used.
                long? expectedWriteOp = (storedNode?.Cloud.WriteOperationTimestamp > downloadCloudNode.WriteOperationTimestamp && storedNode?.Cloud.WriteOperationTimestamp != null) ? storedNode.Cloud.WriteOperationTimestamp : downloadCloudNode.WriteOperationTimestamp;
                var urlAndRevisionRequest = new UrlAndRevisionAdvRequest
                {
                    Id = new FileSyncId
                    {
                        Account = syncUser.User.Account,
                        Key = downloadCloudNode.Key,
                        ExpectedWriteOpTimestamp = expectedWriteOp
                    },
                    Type = DataType.Clouds
                };
                // Only the URL is taken from the retried response.
                var downloadUrl = (await ExecuteWithRetryAsync(() =>
                        filesSyncFeed.UrlAndRevisionAdvanced(syncUser.User.Account, syncUser.User.Token, urlAndRevisionRequest, cancellationToken), cancellationToken)).Result.Url;
                // Prepared before the try block so the finally block can always remove it.
                var tempFilePath = tempDirectory.PrepareTempFilePath();

                // Declared outside the inner try so the locked-file handler can use it; it is
                // still null if resolving the relative path throws.
                string destinationFileFullPath = null;

                try
                {
                    // Replacement runs only when the downloaded key has no record of its own, and
                    // the old node is removed only if it has the same parent key and name as the
                    // incoming node; otherwise the download proceeds and leaves it alone.
                    if (storedNode == null && isReplace)
                    {
                        // Delete node we are replacing with checks
                        var replacedNode = syncedNodeRepository.GetNode(replacedFileCloudKey);
                        if (replacedNode == null)
                        {
                            throw new SyncException("IncomingDownloadCommand: Node with key " + replacedFileCloudKey + " to be replaced is missing in DB");
                        }

                        if (replacedNode.Cloud.ParentKey == cloudNode.ParentKey && replacedNode.Cloud.Name == cloudNode.Name)
                        {
                            var replacedNodeLocalPath = syncedNodeRepository.GetRelativeLocalPath(replacedFileCloudKey);

                            var replacedNodePendingLocalNode = pendingNodeRepository.GetPendingLocalNode(replacedNodeLocalPath);
                            // A replaced file still waiting as NotSynced locally cannot be
                            // removed, so the slot is recorded as not accessible and nothing is
                            // downloaded.
                            if (replacedNodePendingLocalNode != null && replacedNodePendingLocalNode.Reason == PendingLocalReason.NotSynced)
                            {
                                AddPendingCloudNodeNotAccessibleLocalPath(cloudNode, replacedNodeLocalPath);
                                // execution will end during finally
                                return;
                            }

                            var oldReplacedFullPath = Path.Combine(syncUser.RootPath, replacedNodeLocalPath);
                            if (fileSystemFacade.FileExists(oldReplacedFullPath))
                            {
                                var replacedNodeFileInfo = fileSystemFacade.GetFileInformationByPath(oldReplacedFullPath, false);
                                // A failed local delete is handled like the NotSynced case: the
                                // node is parked as pending and the download is skipped.
                                if (!DeleteLocalCore(oldReplacedFullPath, replacedFileCloudKey, replacedNodeFileInfo.IndexNode))
                                {
                                    AddPendingCloudNodeNotAccessibleLocalPath(cloudNode, replacedNodeLocalPath);
                                    // execution will end during finally
                                    return;
                                }
                            }
                            else
                            {
                                // NOTE: // This case is supposed to never happen but being real safe
                                syncedNodeRepository.DeleteNodeRecursive(replacedFileCloudKey);
                            }
                        }
                    }

                    // Runs only after replace handling has succeeded, and always writes into the
                    // temp file, never straight to the destination.
                    await fileTransfer.DownloadFileAsync(downloadUrl, tempFilePath.ToDosDevicePath(), cancellationToken);

                    try
                    {
                        string relativeFileLocalPath = GetRelativeLocalPathForDownload(storedNode, downloadCloudNode, isRecreate);
                        destinationFileFullPath = Path.Combine(syncUser.RootPath, relativeFileLocalPath);
                        // Last point where cancellation is honoured before the destination on disk
                        // is written.
                        cancellationToken.ThrowIfCancellationRequested();
                        bool destinationFileExists = fileSystemFacade.FileExists(destinationFileFullPath);

                        // A destination that has a synced record and already exists is
                        // overwritten, but only after checking that the user has not edited it. A
                        // touched file whose checksum still matches the stored one is overwritten.
                        // A changed checksum aborts with NodeSpoiledException and keeps the local
                        // edits.
                        if (storedNode != null && destinationFileExists)
                        {
                            if (fileSystemFacade.IsFileTouched(destinationFileFullPath, storedNode.Local.Modified, storedNode.Local.Size))
                            {
                                string checksum = checksumCalculator.Compute(destinationFileFullPath);
                                if (checksum != storedNode.Local.Checksum)
                                {
                                    throw new NodeSpoiledException("Node's content was unexpectedly changed");
                                }
                            }

                            CopyOrMoveTempAndUpdateMetadata(downloadCloudNode, storedNode, tempFilePath, destinationFileFullPath, true, cancellationToken);
                        }
                        else
                        {
                            // With no synced record, or with the recorded file gone, any file or
                            // directory at the target path is treated as a collision, and
                            // ProcessExistingLocalPath handles it instead of writing.
                            if (destinationFileExists || fileSystemFacade.DirectoryExists(destinationFileFullPath))
                            {
                                ProcessExistingLocalPath(cloudNode, relativeFileLocalPath);
                            }
                            else
                            {
                                CopyOrMoveTempAndUpdateMetadata(downloadCloudNode, storedNode, tempFilePath, destinationFileFullPath, false, cancellationToken);
                            }
                        }
                    }
                    catch (IOException e) when (e.IsFileLocked())
                    {
                        if (storedNode == null)
                        {
                            throw;
                        }

                        AddToPendingLocked(destinationFileFullPath, new LockedNodeData(downloadCloudNode.Key, storedNode.Local.IndexNode, cloudNode.Name, false));
                    }
                    catch (IOException e) when (e.IsNotEnoughDiskSpace())
                    {
                        // Uses the pending record read at the start, so an existing NotEnoughSpace
                        // entry is refreshed rather than duplicated.
                        AddToPending(downloadCloudNode, pendingCloudNode);
                    }
                }
                finally
                {
                    // Runs on early returns, exceptions and success alike; after a successful move
                    // the temp path no longer holds a file.
                    DeleteFileSafely(tempFilePath);
                }
            }
            else
            {
                AddToPending(downloadCloudNode, pendingCloudNode);
            }
        }

        /// <summary>
        /// A synced file not being recreated keeps its recorded local path. Otherwise the path is
        /// built from the parent: a root-level node uses just its name, a known parent contributes
        /// its local path, and an unknown parent throws. Only this built path has its last segment
        /// passed through the Windows name adjustment.
        /// </summary>
        private string GetRelativeLocalPathForDownload(SyncedNode storedNode, CloudNode downloadCloudNode, bool isRecreate)
        {
            const bool isDirectory = false;

            string localPath;

            if (storedNode != null && !isRecreate)
            {
                localPath = syncedNodeRepository.GetRelativeLocalPath(downloadCloudNode.Key);
                // If syncContext records that this local file, identified by its index node, was
                // renamed to a temp name, the download targets that temp name in the same
                // directory.
                if (syncContext.RenamedToTempOnCloudLocalNodes.TryGetValue(storedNode.Local.IndexNode, out var tempName))
                {
                    localPath = Path.Combine(Path.GetDirectoryName(localPath), tempName);
                }
            }
            else
            {
                if (downloadCloudNode.IsParentRoot)
                {
                    localPath = downloadCloudNode.Name;
                }
                else if (syncedNodeRepository.GetNode(downloadCloudNode.ParentKey) != null)
                {
                    localPath = Path.Combine(syncedNodeRepository.GetRelativeLocalPath(downloadCloudNode.ParentKey), downloadCloudNode.Name);
                }
                else
                {
                    throw new MissingSyncedNodeException(downloadCloudNode.ParentKey, "");
                }

                string localNormalizedFileName = windowsAdjustment.AdjustNameIfUnsupportedForWindows(syncUser.RootPath, downloadCloudNode.ParentKey, downloadCloudNode.Name, isDirectory);
                localPath = ChangeFileName(localPath, localNormalizedFileName);
            }

            return localPath;
        }

        /// <summary>
        /// Logs, then inserts a new NotEnoughSpace pending record or refreshes name, size and the
        /// resolved flag of an existing one.
        /// </summary>
        private void AddToPending(CloudNode downloadCloudNode, PendingCloudNode pendingNode)
        {
            logger.LogInfo($"Not enough space to download cloud file {downloadCloudNode.Name} - adding/updating to pending");

            if (pendingNode == null)
            {
                pendingNode = new PendingCloudNode
                {
                    Name = downloadCloudNode.Name,
                    CloudNodeKey = downloadCloudNode.Key,
                    IsErrorResolved = false,
                    Size = downloadCloudNode.Size,
                    Reason = PendingCloudReason.NotEnoughSpace,
                    NotAccessibleLocalRelativePath = null
                };
                pendingNodeRepository.Insert(pendingNode);
            }
            else
            {
                // An existing pending record with any other reason is treated as an impossible
                // state and throws instead of being overwritten.
                if (pendingNode.Reason != PendingCloudReason.NotEnoughSpace)
                {
                    throw new InvalidSyncStateException("Invalid state, should not happen");
                }

                pendingNode.Name = downloadCloudNode.Name;
                pendingNode.IsErrorResolved = false;
                pendingNode.Size = downloadCloudNode.Size;
                pendingNodeRepository.Update(pendingNode);
            }
        }

        private void CopyOrMoveTempAndUpdateMetadata(CloudNode downloadCloudNode, SyncedNode storedNode,
            string tempFilePath,
            string destinationFilePath, bool alreadyExisting, CancellationToken cancellationToken)
        {
            // The checksum is taken from the temp file first, because a move below leaves nothing
            // at the temp path.
            string checksum = checksumCalculator.Compute(tempFilePath);

            if (alreadyExisting)
            {
                // An existing destination is overwritten by copy, so the temp file stays until the
                // finally block in DownloadFileCoreAsync.
                fileSystemFacade.CopyFile(tempFilePath, destinationFilePath, true);
            }
            else
            {
                try
                {
                    fileSystemFacade.MoveFile(tempFilePath, destinationFilePath);
                }
                catch (IOException e) when (e.IsFileLocked())
                {
                    // If the move hits a lock, the content is copied instead without overwrite, so
                    // the copy throws if a file has appeared at the destination.
                    fileSystemFacade.CopyFile(tempFilePath, destinationFilePath, overwrite: false);
                }
            }

            // Metadata is read back from the placed file so the record matches what is actually on
            // disk.
            var fileInfo = fileSystemFacade.GetFileInfo(destinationFilePath);
            var newSyncedNode = CreateSyncedNode(downloadCloudNode, fileInfo);
            newSyncedNode.Local.Checksum = checksum;

            // if stored cloudn node for node exists, and was fresher than identified cloudNode, replace identified one with stored (for directories and files)
            if (storedNode != null)
            {
                // Applies the same newer-timestamp rule as the URL request, so a stored write
                // timestamp newer than the incoming one is not lost.
                if (storedNode.Cloud.WriteOperationTimestamp > newSyncedNode.Cloud.WriteOperationTimestamp &&
                    storedNode.Cloud.WriteOperationTimestamp != null)
                {
                    newSyncedNode.Cloud.WriteOperationTimestamp = storedNode.Cloud.WriteOperationTimestamp;
                }
                // The record keeps the stored cloud name instead of the incoming one.
                newSyncedNode.Cloud.Name = storedNode.Cloud.Name;
            }

            // Clearing both pending entries comes after the record is saved, so a failed save
            // leaves the node pending.
            syncedNodeRepository.InsertOrReplaceNode(newSyncedNode);
            RemoveFromPendingLocalNode(destinationFilePath);
            pendingNodeRepository.DeletePendingCloudNode(downloadCloudNode.Key);
        }
    }
}

/*
 * Uploads one discovered local file to the cloud and records the result as a synced node.
 * UploadFileAsync may put the file in the pending repository instead of uploading it: when it has
 * no checksum, when cloud space is flagged as exhausted, when local disk space is short, or when
 * the file is locked. Otherwise it copies the file to a temp path, checks the copy against the
 * discovery snapshot, and uploads the copy. New or recreated files go through UploadNewFileAsync
 * and existing cloud files through UploadExistingFileAsync; both stream paths end in
 * UploadFileCoreAsync. The syncContext flags link this command to others: IsCloudSpaceExceeded and
 * IncorrectWriteOperationsCountEncountered.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SyncFiles;
using OfficeSuite.BrivoVia.Exceptions;
using Synchronizer.Common;
using Synchronizer.Common.Extensions;
using Synchronizer.Core.Data;
using Synchronizer.Core.Enums;
using Synchronizer.Core.Exceptions;
using Synchronizer.Core.Synchronization;
using Synchronizer.Drive;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.FileSystem.Extensions;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;

namespace Synchronizer.Core.Commands
{
    public class OutgoingUploadFileCommand :
        OutgoingCommandBase,
        IFileTransferCommand,
        ISyncCommand
    {
        /// <summary>
        /// Sent as the Type of both the stream-create request and the commit request.
        /// </summary>
        private const string FileStreamType = "file";

        private readonly IHttpFileTransfer fileTransfer;
        private readonly ITempDirectory tempDirectory;
        protected readonly LocalNodeIdentifier nodeIdentifier;
        /// <summary>
        /// When non-null, this is the key used to load the stored synced node that the upload
        /// overwrites; when null, the file is uploaded as new.
        /// </summary>
        protected readonly string overwriteCloudKey;
        private readonly IUploadSessionRepository uploadSessionRepository;
        /// <summary>
        /// When true, the new-file path is used even if a stored node exists.
        /// </summary>
        private readonly bool isRecreate;

        public OutgoingUploadFileCommand(ISyncedNodeRepository syncedNodeRepository,
            IUploadSessionRepository uploadSessionRepository,
            IFileSystemFacade fileSystemFacade, IPendingNodeRepository pendingNodeRepository, IWriteOperationsCountRepository writeOperationsCountRepository,
            IFileResultConverter fileResultConverter, QuareFen.Core.Contracts.Interfaces.ILogger logger,
            ISyncUser syncUser, IFilesSync filesSyncFeed, IHttpFileTransfer fileTransfer, ITempDirectory tempDirectory,
            LocalNodeIdentifier nodeIdentifier, bool isRecreate, string overwriteCloudKey)
            : base(syncedNodeRepository, fileSystemFacade, syncUser, logger, filesSyncFeed, pendingNodeRepository, writeOperationsCountRepository, fileResultConverter)
        {
            this.fileTransfer = fileTransfer;
            this.nodeIdentifier = nodeIdentifier;
            this.isRecreate = isRecreate;
            this.overwriteCloudKey = overwriteCloudKey;
            this.uploadSessionRepository = uploadSessionRepository;
            this.tempDirectory = tempDirectory;
        }

        /// <summary>
        /// This is the size recorded at discovery, not the file's current size.
        /// </summary>
        public long Size => this.nodeIdentifier.Size;

        public FileTransferDirection Direction => FileTransferDirection.Upload;


        public override string ToString() => "Upload file '" + this.nodeIdentifier.FullPath + "'";

        protected override Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            // Resolves the path from the identifier; the helper's name says it throws when the
            // node is spoiled, before any upload work starts.
            string fullPath = this.GetFullPathAndThrowIfSpoiled(this.nodeIdentifier);
            return UploadFileAsync(fullPath, this.nodeIdentifier.IndexNode, cancellationToken);
        }

        protected async Task UploadFileAsync(string uploadPath, ulong indexNode, CancellationToken cancellationToken)
        {
            string uploadFileRelativePath = this.syncUser.GetRelativePath(uploadPath);
            // A null storedNode selects the new-file path further down.
            SyncedNode storedNode = this.overwriteCloudKey != null ? this.syncedNodeRepository.GetNode(this.overwriteCloudKey) : null;

            // Without a checksum the file cannot be matched for a server copy or verified after
            // commit, so it is recorded as locked pending and not uploaded.
            if (nodeIdentifier.Checksum == null)
            {
                AddToPendingLocked(uploadPath, new LockedNodeData(storedNode?.Cloud.Key, indexNode, storedNode?.Cloud.Name, true));
                return;
            }

            // This is read before any branch, so AddToPendingUpload updates an existing record
            // instead of inserting a second one.
            PendingLocalNode pendingLocalNode = pendingNodeRepository.GetPendingLocalNode(uploadFileRelativePath);

            // Once an earlier upload has set this flag, every later file goes straight to pending
            // and no network call is made.
            if (syncContext.IsCloudSpaceExceeded)
            {
                AddToPendingUpload(uploadPath, indexNode, storedNode?.Cloud.Key, false, pendingLocalNode);
                return;
            }

            string sourceRootPath = fileSystemFacade.GetPathRoot(syncUser.RootPath);
            IFileInfo uploadLocalFileInfo = fileSystemFacade.GetFileInfo(uploadPath);
            // A change since discovery throws NodeSpoiledException here, before a temp copy
            // exists.
            ThrowIfModified(uploadLocalFileInfo);

            // Checks the volume of the sync root for room for a copy of the same length; when
            // there is not enough room, the file goes to pending with the local-space reason.
            if (fileSystemFacade.HasEnoughSpace(sourceRootPath, uploadLocalFileInfo.Length))
            {
                //create temporary copy that will be used for upload, and make sure it's deleted afterwards
                string tempPath = this.tempDirectory.PrepareTempFilePath();
                // This is captured before the try block so the locked-file handler can record the
                // cloud key.
                string existingKey = storedNode?.Cloud.Key;
                try
                {
                    // Checking cancellation before the copy means no temp file is written for a
                    // cancelled command; the finally block still runs.
                    cancellationToken.ThrowIfCancellationRequested();
                    fileSystemFacade.CopyFile(uploadPath, tempPath);
                    IFileInfo tempFileinfo = fileSystemFacade.GetFileInfo(tempPath);
                    // Only the copy is uploaded, so it must match the discovered length and
                    // last-write time; otherwise NodeSpoiledException leaves the try block and
                    // finally still deletes the copy.
                    ThrowIfModified(tempFileinfo);
                    // Identity comes from the original path, while timestamps and size come from
                    // the copy.
                    LocalNode newLocalNode = CreateLocalFileNode(uploadPath, tempPath);

                    if (storedNode != null)
                    {
                        existingKey = storedNode.Cloud.Key;
                    }


                    SyncedNode createdSyncedNode;
                    var fileName = Path.GetFileName(uploadPath);
                    var parentKey = GetParentKey(uploadPath);
                    // Reuses a recent session saved for the stored cloud key when there is one, so
                    // a retry within the window sends the same session id.
                    Guid sessionGuid = GetSessionGuid(storedNode?.Cloud.Key);
                    CloudNode newUploadedCloudNode;
                    if (storedNode == null || this.isRecreate)
                    {
                        // Clears any synced record held for this local index node before uploading
                        // it as a new cloud file.
                        this.syncedNodeRepository.DeleteFileNode(newLocalNode.IndexNode);
                        newUploadedCloudNode = await UploadNewFileAsync(
                            this.syncUser.User,
                            fileName,
                            parentKey,
                            tempPath,
                            sessionGuid.ToString(),
                            tempFileinfo.Length,
                            newLocalNode.Checksum,
                            cancellationToken);
                    }
                    else
                    {
                        newUploadedCloudNode = await UploadExistingFileAsync(
                             this.syncUser.User,
                             fileName,
                             storedNode.Cloud.Key,
                             tempPath,
                             sessionGuid.ToString(),
                             tempFileinfo.Length,
                             storedNode.Cloud.WriteOperationTimestamp,
                             cancellationToken);
                        // A changed local name gives the uploaded node a name from
                        // GenerateTempName; an unchanged name keeps the stored cloud name.
                        if (storedNode.Local.Name != newLocalNode.Name)
                        {
                            newUploadedCloudNode.Name = newUploadedCloudNode.Name.GenerateTempName();
                        }
                        else
                        {
                            newUploadedCloudNode.Name = storedNode.Cloud.Name;
                        }
                    }

                    createdSyncedNode = new SyncedNode(newUploadedCloudNode, newLocalNode);

                    // The session, the synced node and the pending removal are written only after
                    // the upload and commit have succeeded; any exception skips all three.
                    SaveUploadSession(newUploadedCloudNode, sessionGuid);
                    this.syncedNodeRepository.InsertOrReplaceNode(createdSyncedNode);
                    RemoveFromPendingLocalNode(uploadPath, false);
                }
                catch (IOException ex) when (ex.IsFileLocked())
                {
                    var storedCloud = storedNode?.Cloud;
                    // A locked file is parked as locked pending with the cloud key captured before
                    // the copy, so a later attempt can retry it.
                    AddToPendingLocked(uploadPath, new LockedNodeData(existingKey, indexNode, storedCloud?.Name, true));
                }
                catch (IOException ex) when (ex.IsNotEnoughDiskSpace())
                {
                    // Disk space ran out during the copy, so the local-space reason is recorded.
                    AddToPendingUpload(uploadPath, indexNode, storedNode?.Cloud.Key, true, pendingLocalNode);
                }
                catch (ServerCodeErrorException ex) when (ex.Code == ServerCodeErrorException.ApiErrorCode.InsufficientStorage)
                {
                    AddToPendingUpload(uploadPath, indexNode, storedNode?.Cloud.Key, false, pendingLocalNode);
                    // Setting the flag makes the check near the top send later uploads straight to
                    // pending.
                    this.syncContext.IsCloudSpaceExceeded = true;
                }
                finally
                {
                    // Runs on success, on handled failures and on propagated exceptions, so no
                    // temp copy is left behind.
                    DeleteFileSafely(tempPath);
                }
            }
            else
            {
                AddToPendingUpload(uploadPath, indexNode, storedNode?.Cloud.Key, true, pendingLocalNode);
            }
        }

        /// <summary>
        /// Compares against the discovery snapshot; for example, discovered size 1024 and current
        /// length 1030 throws even when the write times are equal.
        /// </summary>
        private void ThrowIfModified(IFileInfo fileInfo)
        {
            if (fileInfo.Length != this.nodeIdentifier.Size ||
                fileInfo.LastWriteTimeUtc != this.nodeIdentifier.DateModified)
            {
                throw new NodeSpoiledException("Content of file " + this.nodeIdentifier.FullPath + " was changed after discovery!");
            }
        }

        /// <summary>
        /// The flag chooses both the log text and the pending reason: true gives
        /// LocalSpaceForCopyMissing and false gives CloudSpaceExhausted.
        /// </summary>
        private void AddToPendingUpload(string localFullPath, ulong indexNode, string syncedCloudKey, bool isLocalSpaceForCopyMissing,
            PendingLocalNode pendingLocalNode)
        {
            var relativePath = this.syncUser.GetRelativePath(localFullPath);
            string message;
            if (isLocalSpaceForCopyMissing)
            {
                message = "Not enough disk space to copy file " + localFullPath + " for upload - adding/updating to pending";
            }
            else
            {
                message = "Not enough storage space to upload file " + localFullPath + " - adding/updating to pending";
            }
            this.logger.LogInfo(message);

            // A new record is inserted with the name, relative path and cloud key; an existing
            // record keeps those fields and only gets its reason, resolved flag, index node and
            // access flag refreshed.
            if (pendingLocalNode == null)
            {
                pendingLocalNode = new PendingLocalNode()
                {
                    Name = Path.GetFileName(localFullPath),
                    LocalRelativePath = relativePath,
                    LocalIndexNode = indexNode,
                    IsErrorResolved = false,
                    SyncedCloudKey = syncedCloudKey,
                    OnlyReadAccessRequired = true,
                    Reason = isLocalSpaceForCopyMissing
                        ? PendingLocalReason.LocalSpaceForCopyMissing
                        : PendingLocalReason.CloudSpaceExhausted
                };
                this.pendingNodeRepository.Insert(pendingLocalNode);
            }
            else
            {
                // Resetting this marks the record as unresolved again, so it is retried later.
                pendingLocalNode.IsErrorResolved = false;
                pendingLocalNode.Reason = isLocalSpaceForCopyMissing
                                        ? PendingLocalReason.LocalSpaceForCopyMissing
                                        : PendingLocalReason.CloudSpaceExhausted;
                pendingLocalNode.LocalIndexNode = indexNode;
                pendingLocalNode.OnlyReadAccessRequired = true;

                this.pendingNodeRepository.Update(pendingLocalNode);
            }
        }

        private void SaveUploadSession(CloudNode newCloudNode, Guid sessionId)
        {
            // Keyed by the cloud key from the upload result; the saved time starts the 30-minute
            // reuse window read by GetSessionGuid.
            var uploadSession = new UploadSession(newCloudNode.Key)
            {
                LastUploadDate = DateTime.UtcNow,
                SessionId = sessionId
            };

            this.uploadSessionRepository.InsertOrReplaceUploadSession(uploadSession);
        }

        /// <summary>
        /// For example, a session saved at 10:00 is reused at 10:25 but replaced by a new GUID at
        /// 10:31; a null key always yields a new GUID.
        /// </summary>
        private Guid GetSessionGuid(string cloudFileKey)
        {
            if (cloudFileKey != null)
            {
                UploadSession uploadSession = this.uploadSessionRepository.GetUploadSession(cloudFileKey);

                // If Upload Session is saved and last updated less than 30 mins ago use it
                if (uploadSession != null && uploadSession.LastUploadDate.AddMinutes(30) >= DateTime.UtcNow)
                {
                    return uploadSession.SessionId;
                }
            }

            return Guid.NewGuid();
        }

        private string GetParentKey(string uploadFullPath)
        {
            // Parent full path is the mounted folder of the upload full path
            string parentFullPath = System.IO.Path.GetDirectoryName(uploadFullPath);
            // We could continue with the GetDirectoryInfo even if the relative path is empty,
            // but this is not expected to happen as the file is pending and the root directory
            // for the sync should be synchronized first at start, so no parent is needed
            var parentRelativePath = this.syncUser.GetRelativePath(parentFullPath);
            // Stays null for a file directly under the sync root or when the parent directory's
            // index node has no synced record.
            SyncedNode parentNode = null;
            if (!string.IsNullOrEmpty(parentRelativePath))
            {
                // The parent is looked up by the file system index node rather than by path.
                IDirectoryInfo parentDirectoryInfo = this.fileSystemFacade.GetDirectoryInfo(parentFullPath);
                FileInformation directoryNode = this.fileSystemFacade.GetFileInformationByFileInfo(parentDirectoryInfo);
                parentNode = this.syncedNodeRepository.GetNode(directoryNode.IndexNode);
            }
            // if parent node is null then parent is cloud root
            return parentNode?.Cloud.Key;
        }

        private async Task<CloudNode> UploadNewFileAsync(MSUser user, string fileName, string parentKey, string fileToUpload, string session, long fileSize, string checksum, CancellationToken ct)
        {
            // A synced node with the same checksum and the same cloud size lets the server copy
            // the existing file, so no bytes are sent.
            SyncedNode existingSyncedNode = this.syncedNodeRepository.GetNodeByChecksum(checksum);

            if (existingSyncedNode != null && existingSyncedNode.Cloud.Size == fileSize)
            {
                // The source id carries the existing file's write-operation timestamp, and the
                // copy is placed under parentKey with the new file name.
                var copyRequest = new CopyRequest
                {
                    Source = this.CreateFileSyncId(existingSyncedNode.Cloud.Key, existingSyncedNode.Cloud.WriteOperationTimestamp),
                    Destination = this.CreateFileId(parentKey),
                    DestinationName = fileName,
                    Strategy = ResolveConflicts.RevisionIsGenerated
                };

                FileSyncResult<FileResult> result = await this.ExecuteWithRetryAsync(() => this.filesSyncFeed.Copy(user.Account, user.Token, copyRequest, ct), ct);
                var newCloudNode = this.fileResultConverter.ToNode(result.Result);
                // The copy path updates the write-operation count directly from the copy result.
                this.ProcessNewWriteOperationsCount(result.WriteOpsCount);
                return newCloudNode;
            }
            else
            {
                var mimeType = MimeMapping.GetMimeMapping(fileName);

                StreamCreateSyncRequest request = this.CreateRequestForNewFile(parentKey, session, fileName, fileSize, mimeType);

                FileSyncResult<FileStreamCreateResult> fileCreateSyncResult = await this.ExecuteWithRetryAsync(() => this.filesSyncFeed.CreateStream(user.Account, user.Token, request, ct), ct);
                // On the stream path the create result is only compared with the last known count;
                // the count itself is processed after commit in UploadFileCoreAsync.
                this.ValidateOperationsCount(fileCreateSyncResult.WriteOpsCount);

                // A null expected timestamp is passed because a new file has no prior cloud
                // revision.
                var newCloudNode = await this.UploadFileCoreAsync(user, fileToUpload, fileCreateSyncResult.Result, null, ct);

                return newCloudNode;
            }
        }

        private void ValidateOperationsCount(long writeOperationsCount)
        {
            // A mismatch only raises a flag on the shared context; the upload carries on.
            if (this.syncContext.LastWriteOperationsCount != writeOperationsCount)
            {
                this.syncContext.IncorrectWriteOperationsCountEncountered = true;
            }
        }

        /// <summary>
        /// The stored write-operation timestamp is sent with both the create and the commit
        /// requests.
        /// </summary>
        private async Task<CloudNode> UploadExistingFileAsync(MSUser user, string fileName, string fileKey, string fileToUpload, string session, long fileSize, long? expectedWriteOpTs, CancellationToken ct)
        {
            var mimeType = MimeMapping.GetMimeMapping(fileName);

            StreamCreateSyncRequest request = this.CreateRequestForExistingFile(fileKey, session, fileSize, expectedWriteOpTs, mimeType);

            FileSyncResult<FileStreamCreateResult> createSyncResult = await this.ExecuteWithRetryAsync(() => this.filesSyncFeed.CreateStream(user.Account, user.Token, request, ct), ct);

            var cloudNode = await this.UploadFileCoreAsync(user, fileToUpload, createSyncResult.Result, expectedWriteOpTs, ct);

            return cloudNode;
        }

        /// <summary>
        /// Uploads the bytes to the URL from the create result, commits the stream with the
        /// returned revision, then checks that the committed checksum matches the one recorded at
        /// discovery.
        /// </summary>
        private async Task<CloudNode> UploadFileCoreAsync(MSUser user, string fileToUpload, FileStreamCreateResult fileStreamCreateResult, long? expectedWriteOperationTimestamp, CancellationToken ct)
        {
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            await this.fileTransfer.UploadFileAsync(fileStreamCreateResult.Url, fileToUpload.ToDosDevicePath(), ct);

            var commitRequest = new StreamCommitRequest
            {
                Id = this.CreateFileId(fileStreamCreateResult.Id.Key),
                Type = FileStreamType,
                Revision = fileStreamCreateResult.RevisionId,
                ExpectedWriteOpTimestamp = expectedWriteOperationTimestamp
            };

            FileSyncResult<FileResult> commitResult = await this.ExecuteWithRetryAsync(() => this.filesSyncFeed.CommitFileStream(user.Account, user.Token, commitRequest, ct), ct);

            var newCloudNode = this.fileResultConverter.ToNode(commitResult.Result);

            // A checksum mismatch throws SyncException before the write-operation count is
            // processed; the caller then saves no session or node.
            if (newCloudNode.Checksum != this.nodeIdentifier.Checksum)
            {
                throw new SyncException("OutgoingUploadFileCommand: File '" + fileToUpload + "' was uploaded but its checksum on cloud is different than the one that was discovered locally!");
            }

            this.ProcessNewWriteOperationsCount(commitResult.WriteOpsCount);

            sw.Stop();
            // Elapsed time is logged only when the upload, commit and checksum check all succeed.
            logger.LogInfo(string.Format("UploadFileCore took {0} ms", sw.ElapsedMilliseconds));

            return newCloudNode;
        }

        private StreamCreateSyncRequest CreateRequestForNewFile(string parentKey, string session, string fileName, long fileSize, string mimeType)
        {
            // A new file is identified by parent and name and has no id or expected timestamp.
            return this.CreateRequestCore(null, this.CreateFileId(parentKey), session, fileName, fileSize, null, mimeType);
        }

        private StreamCreateSyncRequest CreateRequestForExistingFile(string fileKey, string session, long fileSize, long? expectedWriteOpTs, string mimeType)
        {
            // An existing file is identified by its id, with no parent or name.
            return this.CreateRequestCore(this.CreateFileId(fileKey), null, session, null, fileSize, expectedWriteOpTs, mimeType);
        }

        private StreamCreateSyncRequest CreateRequestCore(FileId id, FileId parentId, string session, string fileName, long fileSize, long? expectedWriteOperationTimestamp, string mimeType)
        {
            // RenameFile deduplication and RevsGen are set on every stream request built here.
            return new StreamCreateSyncRequest()
            {
                Id = id,
                Session = session,
                ContentType = mimeType,
                ExpectedWriteOpTimestamp = expectedWriteOperationTimestamp,
                FileSize = fileSize,
                Name = fileName,
                Strategy = DeduplicateStrategy.RenameFile,
                Parent = parentId,
                Type = FileStreamType,
                RevsGen = true
            };
        }

        private LocalNode CreateLocalFileNode(string uploadFilePath, string tmpFilePath)
        {
            // The index node and volume are taken from the original file so that the synced record
            // matches later discovery of that file.
            FileInformation localFileInformation = fileSystemFacade.GetFileInformationByPath(uploadFilePath, false);
            IFileInfo localFileInfo = fileSystemFacade.GetFileInfo(tmpFilePath);
            return new LocalNode(localFileInformation.IndexNode, localFileInformation.Volume, false)
            {
                Name = Path.GetFileName(uploadFilePath),
                Modified = localFileInfo.LastWriteTimeUtc,
                Created = localFileInfo.CreationTimeUtc,
                Size = localFileInfo.Length,
                Checksum = nodeIdentifier.Checksum
            };
        }
    }
}

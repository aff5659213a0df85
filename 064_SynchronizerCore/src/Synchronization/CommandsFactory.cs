/*
 * Builds synchronization commands from services injected once. Incoming commands take a cloud node
 * or local path and act locally, while outgoing commands take a local node identifier or cloud key
 * and act on the cloud. Each method only constructs a new command from its arguments and the
 * services that command needs; nothing runs until the executor calls ExecuteAsync. The constructor
 * creates one temp directory rooted at the user's root path, and the download, upload and
 * file-conflict commands all share it.
 */
using QuareFen.Core.Contracts.Interfaces;
using O = OfficeSuite.BrivoVia.Contracts;
using Synchronizer.Drive;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.FilesHashing;
using Synchronizer.Storage.Contracts;
using Synchronizer.Common;
using Synchronizer.Core.Commands;
using Synchronizer.Core.Data;
using Synchronizer.Core.NameAdjustment;

namespace Synchronizer.Core.Synchronization
{
    public class CommandsFactory : ICommandsFactory, IIncomingCommandsFactory, IOutgoingCommandsFactory
    {
        private readonly IFileSystemFacade fileSystemFacade;
        private readonly IHttpFileTransfer fileTransfer;
        private readonly O.IFilesSync filesSyncFeed;
        private readonly ILogger logger;
        /// <summary>
        /// Given only to outgoing commands.
        /// </summary>
        private readonly IFileResultConverter fileResultConverter;
        /// <summary>
        /// Given only to the download command.
        /// </summary>
        private readonly ChecksumCalculator checksumCalculator;
        private readonly ISyncedNodeRepository syncedNodeRepository;
        /// <summary>
        /// Given only to the upload and file-conflict commands.
        /// </summary>
        private readonly IUploadSessionRepository uploadSessionRepository;
        /// <summary>
        /// Created once in the constructor, so every file-transfer command from this factory uses
        /// the same temp directory instance.
        /// </summary>
        private readonly ITempDirectory tempDirectory;
        private readonly IPendingNodeRepository pendingNodeRepository;
        private readonly ISyncUser syncUser;
        /// <summary>
        /// Given only to the four conflict commands, which need a new path for the conflicting
        /// item.
        /// </summary>
        private readonly IConflictPathGenerator conflictPathGenerator;
        /// <summary>
        /// Given to every outgoing command and to no incoming one, since only outgoing commands
        /// write to the cloud.
        /// </summary>
        private readonly IWriteOperationsCountRepository writeOperationsCountStorage;
        /// <summary>
        /// Given to the incoming download, make-directory, rename and move commands; the delete
        /// command does not receive it.
        /// </summary>
        private readonly WindowsFileNameAdjustment windowsAdjustment;

        public CommandsFactory(
            ISyncedNodeRepository syncedNodeRepository,
            IUploadSessionRepository uploadSessionRepository,
            IFileSystemFacade fileSystemFacade,
            IFileResultConverter fileResultConverter,
            O.IFiles filesFeed,
            O.IFilesSync filesSyncFeed,
            IHttpFileTransfer fileTransfer,
            ILogger logger,
            ISyncUser syncUser,
            IWriteOperationsCountRepository writeOperationsCountStorage,
            IPendingNodeRepository pendingNodeRepository,
            IConflictPathGenerator conflictPathGenerator,
            WindowsFileNameAdjustment windowsAdjustment,
            ChecksumCalculator checksumCalculator)
        {
            this.syncedNodeRepository = syncedNodeRepository;
            this.uploadSessionRepository = uploadSessionRepository;
            this.fileSystemFacade = fileSystemFacade;
            this.fileTransfer = fileTransfer;
            this.filesSyncFeed = filesSyncFeed;
            this.fileResultConverter = fileResultConverter;
            this.writeOperationsCountStorage = writeOperationsCountStorage;
            this.syncUser = syncUser;
            this.checksumCalculator = checksumCalculator;
            this.pendingNodeRepository = pendingNodeRepository;
            this.conflictPathGenerator = conflictPathGenerator;
            this.windowsAdjustment = windowsAdjustment;
            this.logger = logger;
            // Requires a non-null syncUser; RootPath is read only here, when the shared temp
            // directory is built.
            this.tempDirectory = new TempDirectory(fileSystemFacade, syncUser.RootPath);
        }

        /// <summary>
        /// The only incoming command that gets the sync feed, file transfer and checksum
        /// calculator; isRecreate, isReplace and replacedFileCloudKey are passed through unchanged.
        /// </summary>
        public IFileTransferCommand CreateDownloadFileCommand(CloudNode node, bool isRecreate, bool isReplace, string replacedFileCloudKey)
        {
            return new IncomingDownloadFileCommand(
                this.syncedNodeRepository, 
                this.fileSystemFacade,
                this.pendingNodeRepository,
                this.logger,
                this.syncUser,
                this.filesSyncFeed,
                this.fileTransfer,
                node,
                isRecreate,
                isReplace,
                replacedFileCloudKey,
                this.tempDirectory,
                this.windowsAdjustment,
                this.checksumCalculator);
        }

        /// <summary>
        /// Builds a new incoming make-directory command from the cloud node; useTempName is
        /// forwarded for the command to act on.
        /// </summary>
        public ISyncCommand CreateLocalMakeDirectoryCommand(CloudNode node, bool useTempName)
        {
            return new IncomingMakeDirectoryCommand(
                this.syncedNodeRepository, 
                this.fileSystemFacade,
                this.pendingNodeRepository,
                this.logger,
                this.syncUser,
                this.windowsAdjustment,
                node,
                useTempName);
        }

        /// <summary>
        /// Takes a full local path and isDirectory rather than a cloud node, and gets no name
        /// adjustment or cloud services.
        /// </summary>
        public ISyncCommand CreateLocalDeleteCommand(string fullPath, bool isDirectory)
        {
            return new IncomingDeleteLocalCommand(
                this.syncedNodeRepository,
                this.fileSystemFacade,
                this.pendingNodeRepository,
                this.logger,
                this.syncUser,
                fullPath,
                isDirectory);
        }

        /// <summary>
        /// Same dependencies and arguments as the make-directory and move builders, but produces
        /// the rename command.
        /// </summary>
        public ISyncCommand CreateLocalRenameCommand(CloudNode node, bool useTempName)
        {
            return new IncomingRenameCommand(
                this.syncedNodeRepository, 
                this.fileSystemFacade,
                this.pendingNodeRepository,
                this.logger,
                this.syncUser,
                this.windowsAdjustment,
                node,
                useTempName);
        }

        /// <summary>
        /// Shares the rename builder's inputs; only the command type differs.
        /// </summary>
        public ISyncCommand CreateLocalMoveCommand(CloudNode node, bool useTempName)
        {
            return new IncomingMoveCommand(
                this.syncedNodeRepository,
                this.fileSystemFacade,
                this.pendingNodeRepository,
                this.logger,
                this.syncUser,
                this.windowsAdjustment,
                node,
                useTempName);
        }

        /// <summary>
        /// overwriteCloudKey and isRecreate are passed through; the upload command also receives
        /// the upload session repository and the shared temp directory.
        /// </summary>
        public IFileTransferCommand CreateUploadFileCommand(LocalNodeIdentifier nodeIdentifier, string overwriteCloudKey, bool isRecreate)
        {
            return new OutgoingUploadFileCommand(
                this.syncedNodeRepository,
                this.uploadSessionRepository,
                this.fileSystemFacade,
                this.pendingNodeRepository,
                this.writeOperationsCountStorage,
                this.fileResultConverter,
                this.logger,
                this.syncUser,
                this.filesSyncFeed,
                this.fileTransfer,
                this.tempDirectory,
                nodeIdentifier,
                isRecreate,
                overwriteCloudKey);
        }

        /// <summary>
        /// Like the upload builder, but adds the conflict path generator and takes no overwrite key
        /// or recreate flag.
        /// </summary>
        public IFileTransferCommand CreateLocalFileConflictCommand(LocalNodeIdentifier nodeIdentifier)
        {
            return new OutgoingConflictFileCommand(
                this.syncedNodeRepository,
                this.uploadSessionRepository,
                this.fileSystemFacade,
                this.pendingNodeRepository,
                this.writeOperationsCountStorage,
                this.fileResultConverter,
                this.logger,
                this.syncUser,
                this.filesSyncFeed,
                this.fileTransfer,
                this.tempDirectory,
                this.conflictPathGenerator,
                nodeIdentifier);
        }

        /// <summary>
        /// Directory counterpart of the file-conflict builder; it has no transfer, upload-session
        /// or temp-directory dependencies.
        /// </summary>
        public ISyncCommand CreateLocalDirectoryConflictCommand(LocalNodeIdentifier nodeIdentifier)
        {
            return new OutgoingConflictDirectoryCommand(
                this.syncedNodeRepository,
                this.fileSystemFacade,
                this.pendingNodeRepository,
                this.writeOperationsCountStorage,
                this.fileResultConverter,
                this.logger,
                this.syncUser,
                this.filesSyncFeed,
                this.conflictPathGenerator,
                nodeIdentifier);
        }

        /// <summary>
        /// Outgoing directory creation from a local node identifier; useTempName is forwarded.
        /// </summary>
        public ISyncCommand CreateDriveMakeDirectoryCommand(LocalNodeIdentifier nodeIdentifier, bool useTempName)
        {
            return new OutgoingMakeDirectoryCommand(
                this.syncedNodeRepository, 
                this.fileSystemFacade,
                this.pendingNodeRepository,
                this.writeOperationsCountStorage,
                this.logger,
                this.syncUser,
                this.filesSyncFeed,
                this.fileResultConverter,
                nodeIdentifier,
                useTempName);
        }

        /// <summary>
        /// Identifies the target by cloud key alone, with no local node identifier.
        /// </summary>
        public ISyncCommand CreateDriveDeleteByKeyCommand(string nodeKey)
        {
            return new OutgoingDeleteByKeyCommand(
                this.syncedNodeRepository,
                this.fileSystemFacade,
                this.pendingNodeRepository,
                this.writeOperationsCountStorage,
                this.logger,
                this.syncUser,
                this.filesSyncFeed,
                this.fileResultConverter,
                nodeKey);
        }

        /// <summary>
        /// Same dependencies as the other outgoing rename and move builders; useTempName is
        /// forwarded.
        /// </summary>
        public ISyncCommand CreateDriveRenameCommand(LocalNodeIdentifier nodeIdentifier, bool useTempName)
        {
            return new OutgoingRenameCommand(
                this.syncedNodeRepository,
                this.fileSystemFacade,
                this.pendingNodeRepository,
                this.writeOperationsCountStorage,
                this.logger,
                this.syncUser,
                this.filesSyncFeed,
                this.fileResultConverter,
                nodeIdentifier,
                useTempName);
        }

        /// <summary>
        /// Shares the rename builder's inputs and produces the move command.
        /// </summary>
        public ISyncCommand CreateDriveMoveCommand(LocalNodeIdentifier nodeIdentifier, bool useTempName)
        {
            return new OutgoingMoveCommand(
                this.syncedNodeRepository,
                this.fileSystemFacade,
                this.pendingNodeRepository,
                this.writeOperationsCountStorage,
                this.logger,
                this.syncUser,
                this.filesSyncFeed,
                this.fileResultConverter,
                nodeIdentifier,
                useTempName);
        }

        /// <summary>
        /// Shares the rename builder's inputs and produces the combined move-and-rename command.
        /// </summary>
        public ISyncCommand CreateDriveMoveAndRenameCommand(LocalNodeIdentifier nodeIdentifier, bool useTempName)
        {
            return new OutgoingMoveAndRenameCommand(
                this.syncedNodeRepository,
                this.fileSystemFacade,
                this.pendingNodeRepository,
                this.writeOperationsCountStorage,
                this.logger,
                this.syncUser,
                this.filesSyncFeed,
                this.fileResultConverter,
                nodeIdentifier,
                useTempName);
        }

        /// <summary>
        /// Adds the conflict path generator to the rename dependencies and takes no temp-name flag.
        /// </summary>
        public ISyncCommand CreateDriveRenameConflictCommand(LocalNodeIdentifier nodeIdentifier)
        {
            return new OutgoingRenameConflictCommand(
                this.syncedNodeRepository,
                this.fileSystemFacade,
                this.pendingNodeRepository,
                this.writeOperationsCountStorage,
                this.logger,
                this.syncUser,
                this.filesSyncFeed,
                this.fileResultConverter,
                this.conflictPathGenerator,
                nodeIdentifier);
        }

        /// <summary>
        /// Adds the conflict path generator to the move-and-rename dependencies and takes no
        /// temp-name flag.
        /// </summary>
        public ISyncCommand CreateDriveMoveAndRenameConflictCommand(LocalNodeIdentifier nodeIdentifier)
        {
            return new OutgoingMoveAndRenameConflictCommand(
                this.syncedNodeRepository,
                this.fileSystemFacade,
                this.pendingNodeRepository,
                this.writeOperationsCountStorage,
                this.logger,
                this.syncUser,
                this.filesSyncFeed,
                this.fileResultConverter,
                this.conflictPathGenerator,
                nodeIdentifier);
        }
    }
}

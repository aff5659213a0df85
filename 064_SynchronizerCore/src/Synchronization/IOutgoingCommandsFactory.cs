/*
 * Builds the commands that push local changes to the cloud: uploads, conflict handling, directory
 * creation, rename, move and combined move-and-rename. Every method takes a LocalNodeIdentifier
 * except delete, which takes only a cloud key.
 */
using Synchronizer.Core.Data;

namespace Synchronizer.Core.Synchronization
{
    public interface IOutgoingCommandsFactory
    {
        /// <summary>
        /// Besides the identifier, takes the cloud key to overwrite and a recreate flag.
        /// </summary>
        IFileTransferCommand CreateUploadFileCommand(LocalNodeIdentifier nodeIdentifier, string overwriteCloudKey, bool isRecreate);

        IFileTransferCommand CreateLocalFileConflictCommand(LocalNodeIdentifier nodeIdentifier);

        ISyncCommand CreateLocalDirectoryConflictCommand(LocalNodeIdentifier nodeIdentifier);

        ISyncCommand CreateDriveMakeDirectoryCommand(LocalNodeIdentifier nodeIdentifier, bool useTempName);

        ISyncCommand CreateDriveDeleteByKeyCommand(string nodeKey);

        ISyncCommand CreateDriveRenameCommand(LocalNodeIdentifier nodeIdentifier, bool useTempName);

        ISyncCommand CreateDriveRenameConflictCommand(LocalNodeIdentifier nodeIdentifier);

        ISyncCommand CreateDriveMoveCommand(LocalNodeIdentifier nodeIdentifier, bool useTempName);

        ISyncCommand CreateDriveMoveAndRenameCommand(LocalNodeIdentifier nodeIdentifier, bool useTempName);

        ISyncCommand CreateDriveMoveAndRenameConflictCommand(LocalNodeIdentifier nodeIdentifier);
    }
}

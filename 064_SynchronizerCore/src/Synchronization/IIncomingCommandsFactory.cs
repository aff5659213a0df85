/*
 * Builds the commands that apply cloud changes locally: downloads, directory creation, deletion,
 * rename and move. Deletion takes a full path rather than a cloud node, and several methods take a
 * temporary-name flag.
 */
using Synchronizer.Common;

namespace Synchronizer.Core.Synchronization
{
    public interface IIncomingCommandsFactory
    {
        IFileTransferCommand CreateDownloadFileCommand(CloudNode node, bool isRecreate, bool isReplace, string replacedFileCloudKey);

        ISyncCommand CreateLocalMakeDirectoryCommand(CloudNode node, bool useTempName);

        ISyncCommand CreateLocalDeleteCommand(string fullPath, bool isDirectory);

        ISyncCommand CreateLocalRenameCommand(CloudNode node, bool useTempName);

        ISyncCommand CreateLocalMoveCommand(CloudNode node, bool useTempName);
    }
}

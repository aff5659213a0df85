/*
 * A sync command that also reports its transfer size and direction.
 */
using Synchronizer.Core.Enums;

namespace Synchronizer.Core
{
    public interface IFileTransferCommand : ISyncCommand
    {
        long Size { get; }

        FileTransferDirection Direction { get; }

    }
}

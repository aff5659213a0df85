/*
 * Which way a file transfer goes; Download is the zero default.
 */
namespace Synchronizer.Core
{
    public enum FileTransferDirection
    {
        Download = 0,
        Upload = 1
    }
}

/*
 * Direction in which a file transfer moves data, either download or upload.
 */
namespace Synchronizer.Core.Enums
{
    public enum FileTransferDirection
    {
        Download,

        Upload
    }
}

using Synchronizer.Common;

namespace Synchronizer.Core
{
    public static class FileTransferSizeHelper
    {
        /// <summary>
        /// Gets the size required to download file from the cloud, including the original file and required space for the backup
        /// </summary>
        /// <param name="size">size of the file from the cloud node</param>
        public static long GetRequiredSizeForDownload(long size, SyncedNode storedNode)
        {
            if (storedNode == null)
            {
                // If the file is not known, we don't need to do backup
                return size;
            }

            // Needs the new file plus the size difference for the backup, e.g. 100 cloud and 60
            // local gives 140; a cloud file smaller than the local one lowers the result below
            // size.
            return size + (size - storedNode.Local.Size);
        }
    }
}

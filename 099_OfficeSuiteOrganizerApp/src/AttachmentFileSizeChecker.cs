/*
 * Sums the on-disk lengths of the given files to decide whether they are too large to attach
 * together.
 */
using System.IO;

namespace OfficeSuite.Organizer.App
{
    class AttachmentFileSizeChecker
    {
        public static bool ExceedSizeLimit(string[] files)
        {
            bool status = false;
            long overallSize = 0;
            foreach (string attachement in files)
            {
                FileInfo fileInfo = new FileInfo(attachement);
                overallSize += fileInfo.Length;
            }
            // Inclusive: a total of exactly 20971520 bytes (20 × 1024 × 1024) already counts as
            // exceeding the limit.
            if (overallSize >= attachmentsSizeLimit)
            {
                status = true;
            }
            return status;
        }
        private const long attachmentsSizeLimit = 20971520;

    }
}

/*
 * Upload progress as bytes sent and total bytes, with a rounded whole-number percentage.
 */
using System;

namespace Synchronizer.Drive
{
    public class UploadProgressEventArgs : EventArgs
    {
        public UploadProgressEventArgs(long bytesUploaded, long totalBytesToUpload)
        {
            this.BytesUplodaded = bytesUploaded;
            this.TotalBytesToUpload = totalBytesToUpload;
        }

        public long BytesUplodaded { get; private set; }

        public long TotalBytesToUpload { get; private set; }

        public int ProgressPercentage => CalculatePercentage(this.BytesUplodaded, this.TotalBytesToUpload);

        /// <summary>
        /// Multiplies as long, divides as double, then rounds. For example, 2 of 3 bytes gives
        /// 66.67, so 67. Math.Round rounds halves to even, so 1 of 200 gives 0 and 3 of 200 gives
        /// 2.
        /// </summary>
        internal static int CalculatePercentage(long complete, long total)
            => (int)Math.Round(100 * complete / (double)total);
    }
}

/*
 * Opens a file stream and retries with jittered waits whenever the open throws an IOException,
 * such as while another process holds the file. The three public helpers all use OpenOrCreate, so
 * a missing file is created rather than reported. They differ only in access and sharing: read
 * streams let other readers in, while the write streams lock the file.
 */
using System.IO;
using Polly;
using Polly.Contrib.WaitAndRetry;

namespace MiraLor.Utils
{
    public static class StreamHelper
    {
        public static Stream WaitForReadWriteStream(string filePath, int retryCount = 50)
        {
            return WaitForFile(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, retryCount);
        }

        public static Stream WaitForReadStream(string filePath, int retryCount = 50)
        {
            return WaitForFile(filePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read, retryCount);
        }

        public static Stream WaitForWriteStream(string filePath, int retryCount = 50)
        {
            return WaitForFile(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None, retryCount);
        }

        private static Stream WaitForFile(string filePath, FileMode mode, FileAccess access, FileShare fileShare, int retryCount)
        {
            // Gives retryCount randomly jittered delays, each between 50 and 300 ms.
            var delay = Backoff.AwsDecorrelatedJitterBackoff(minDelay: System.TimeSpan.FromMilliseconds(50),
                maxDelay: System.TimeSpan.FromMilliseconds(300),
                retryCount: retryCount);

            // Only IOException triggers a retry. If the last attempt fails, its exception reaches
            // the caller. The caller owns the returned stream and must dispose it.
            return Polly.Policy
                .Handle<IOException>()
                .WaitAndRetry(delay)
                .Execute(() => File.Open(filePath, mode, access, fileShare));
        }
    }
}

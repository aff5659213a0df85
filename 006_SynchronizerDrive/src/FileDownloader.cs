/*
 * Downloads a URL to a local file path, tying the cancellation token to the client's cancel call
 * so cancelling stops a running download.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Synchronizer.Drive
{
    public interface IFileDownloader
    {
        Task DownloadFileAsync(string url, string path, CancellationToken token);
    }

    public class FileDownloader : IFileDownloader
    {
        public async Task DownloadFileAsync(string url, string path, CancellationToken token)
        {
            try
            {
                using (var client = new System.Net.WebClient())
                {
                    using (var reg = token.Register(client.CancelAsync))
                    {
                        await client.DownloadFileTaskAsync(url, path);
                    }
                }
            }
            catch
            {
                // If the token was cancelled, the client's own error is replaced by
                // OperationCanceledException; otherwise the original exception is rethrown
                // unchanged.
                token.ThrowIfCancellationRequested();
                throw;
            }
        }
    }
}

/*
 * Downloads a URL with WebClient, either to a file or into memory. Each WebClient progress report
 * is forwarded as this class's DownloadProgressChanged with the percentage. A CancellationToken is
 * bridged to WebClient's own cancellation.
 */
using MiraLor.EventArguments;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.Cloud
{
    public class FileDownloader : IFileDownloader
    {
        public event EventHandler<ProgressChangedEventArgs> DownloadProgressChanged;

        /// <summary>
        /// Registering on the token calls client.CancelAsync. If the token is already canceled, the
        /// registration runs that callback at once. The registration is released when the await
        /// completes.
        /// </summary>
        public async Task DownloadFileAsync(string url, string fileName, CancellationToken token)
        {
            try
            {
                using var client = new WebClient();
                client.DownloadProgressChanged += Client_DownloadProgressChanged;
                var task = client.DownloadFileTaskAsync(url, fileName);
                using var cancelationRegister = token.Register(() => client.CancelAsync());
                await task;
            }
            catch
            {
                // Any failure after cancellation, including the WebException that CancelAsync
                // produces, surfaces as OperationCanceledException. Without cancellation, the
                // original exception is rethrown unchanged.
                token.ThrowIfCancellationRequested();
                throw;
            }
        }

        /// <summary>
        /// Same flow as the file overload, but the downloaded bytes are returned instead of being
        /// written to disk.
        /// </summary>
        public async Task<byte[]> DownloadFileAsync(string url, CancellationToken token)
        {
            try
            {
                using var client = new WebClient();
                client.DownloadProgressChanged += Client_DownloadProgressChanged;
                var task = client.DownloadDataTaskAsync(url);
                using var cancelationRegister = token.Register(() => client.CancelAsync());
                return await task;
            }
            catch
            {
                token.ThrowIfCancellationRequested();
                throw;
            }
        }

        protected virtual void OnUploadProgressChanged(ProgressChangedEventArgs e)
        {
            DownloadProgressChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Only the percentage is passed on; byte counts from WebClient are dropped.
        /// </summary>
        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            OnUploadProgressChanged(new ProgressChangedEventArgs(e.ProgressPercentage));
        }
    }
}

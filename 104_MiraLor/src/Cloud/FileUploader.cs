using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.EventArguments;
using MiraLor.Utils;

namespace MiraLor.Cloud
{
    /// <summary>
    /// POSTs a local file's bytes to a URL, raises progress after each chunk, and returns the
    /// response body as text.
    /// </summary>
    internal class FileUploader
    {
        internal event EventHandler<ProgressChangedEventArgs> UploadProgressChanged;

        internal Task<string> UploadFileAsync(string fileToUpload, string url, CancellationToken token)
        {
            if (fileToUpload == null)
            {
                throw new ArgumentNullException(nameof(fileToUpload));
            }

            if (url == null)
            {
                throw new ArgumentNullException(nameof(url));
            }

            // Runs on the thread pool. The token cancels before start and between chunk reads and
            // writes.
            return Task.Run(async () =>
            {
                using (FileStream fileStream = new FileStream(fileToUpload, FileMode.Open, FileAccess.Read))
                {
                    var webRequest = (HttpWebRequest)WebRequest.Create(url);
                    webRequest.Method = "POST";
                    // With buffering off and ContentLength set, the body streams out instead of
                    // being held in memory. The bytes written must equal ContentLength.
                    webRequest.AllowWriteStreamBuffering = false;
                    webRequest.ContentLength = fileStream.Length;
                    var requestStream = await webRequest.GetRequestStreamAsync();

                    try
                    {
                        // Chunks are at most 4096 bytes, and a smaller file uses a buffer of its
                        // own size. An empty file gets a zero-length buffer, so the loop never
                        // runs and no progress is raised.
                        var buffer = new byte[Math.Min(4096, (int)fileStream.Length)];
                        int bytesRead = 0;

                        while ((bytesRead = await fileStream.ReadAsync(buffer, 0, buffer.Length, token)) != 0)
                        {
                            await requestStream.WriteAsync(buffer, 0, bytesRead, token);
                            // Percent comes from the bytes read so far and the total length,
                            // truncated to int.
                            var percent = PercentageHelper.CalculatePercentage(fileStream.Position, fileStream.Length);
                            this.OnUploadProgressChanged(new MiraLor.EventArguments.ProgressChangedEventArgs((int)percent));
                        }
                    }
                    finally
                    {
                        // The request stream must be closed before GetResponseAsync so the request
                        // body is complete.
                        requestStream?.Dispose();
                    }

                    using (var response = await webRequest.GetResponseAsync())
                    {
                        // The same variable is reused for the response stream.
                        requestStream = response.GetResponseStream();
                        try
                        {
                            using (var streamReader = new StreamReader(requestStream))
                            {
                                return await streamReader.ReadToEndAsync();
                            }
                        }
                        finally
                        {
                            requestStream?.Dispose();
                        }
                    }
                }
            }, token);
        }
        /// <summary>
        /// Raised on the worker thread, not the UI thread.
        /// </summary>
        protected virtual void OnUploadProgressChanged(MiraLor.EventArguments.ProgressChangedEventArgs e)
        {
            this.UploadProgressChanged?.Invoke(this, e);
        }

        private double CalculateUploadPercentage(FileStream fileStream)
        {
            var fileSteamLength = fileStream.Position;
            var fileStreamUploadedBytes = fileStream.Length;

            return ((double)fileSteamLength / (double)fileStreamUploadedBytes) * 100;
        }
    }
}

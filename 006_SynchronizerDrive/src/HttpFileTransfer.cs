/*
 * Downloads a URL to a file and uploads a file to a URL. An upload is either one POST whose
 * response body is returned, or a series of ranged parts sent with a given method. Each public
 * method runs the blocking HttpWebRequest work inside Task.Run, copies data through a 4 KB buffer
 * and checks the token between writes. All failures go through the same catch: a cancelled token
 * wins, IO-wrapped and socket errors become HttpTransferException, and anything else is rethrown
 * as it was. Requests have no overall timeout, only a read/write timeout, and carry the user agent
 * when one was given.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.FileTransfer;
using Synchronizer.Drive.Exceptions;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace Synchronizer.Drive
{
    public class HttpFileTransfer : IHttpFileTransfer, OfficeSuite.BrivoVia.FileTransfer.IHttpFileTransfer
    {
        private const int BufferSize = 4096;
        
        /// <summary>
        /// Applied as ReadWriteTimeout to every request, so 30 seconds without progress on a read
        /// or write fails the transfer. Timeout is set to -1, so the transfer as a whole has no
        /// time limit.
        /// </summary>
        private readonly TimeSpan readWriteTimeout = TimeSpan.FromSeconds(30);

        private readonly ILogger logger;

        /// <summary>
        /// Null when the one-argument constructor is used; requests then carry a null UserAgent
        /// through the null-conditional call.
        /// </summary>
        private readonly IHttpRequestHeaderUserAgent userAgent;

        public HttpFileTransfer(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>Puts the product's user agent on every request (the documents' transfer).</summary>
        public HttpFileTransfer(ILogger logger, IHttpRequestHeaderUserAgent userAgent) : this(logger)
        {
            this.userAgent = userAgent;
        }

        /// <summary>
        /// FileMode.Create creates the file, or truncates an existing one, before the request is
        /// sent. Whatever was written before a failure stays in the file.
        /// </summary>
        public async Task DownloadFileAsync(
            string url,
            string path,
            CancellationToken token)
        {
            if (url == null)
            {
                throw new ArgumentNullException(nameof(url));
            }

            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            try
            {
                logger.LogInfo($"Starting download for url '{url}'");
                // The token passed to Task.Run also stops the work from starting when it is
                // already cancelled.
                await Task.Run(() =>
                {
                    using (var fileStream = new FileStream(path, FileMode.Create))
                    {
                        token.ThrowIfCancellationRequested();
                        this.DownloadToStream(
                            url,
                            fileStream,
                            token);
                    }
                },
                token);
            }
            catch (Exception e)
            {
                // Checked first, so once the token is cancelled any exception that came out is
                // replaced by OperationCanceledException. Otherwise transport errors are
                // converted, and the remaining exceptions are rethrown unchanged with their stack.
                token.ThrowIfCancellationRequested();
                ThrowIfHttpTransferException(e);

                throw;
            }
        }

        /// <summary>
        /// Streams the whole file as one POST with its exact length and returns the response body
        /// as text.
        /// </summary>
        public async Task<string> UploadFileAsync(
            string url,
            string path,
            CancellationToken token)
        {
            if (url == null)
            {
                throw new ArgumentNullException(nameof(url));
            }
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            try
            {
                return await Task.Run(() =>
                {
                    using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        token.ThrowIfCancellationRequested();
                        return this.UploadFromStream(url, fileStream, token);
                    }
                },
                token);
            }
            catch (Exception e)
            {
                token.ThrowIfCancellationRequested();
                ThrowIfHttpTransferException(e);

                throw;
            }
        }

        /// <summary>
        /// Sends the file in parts of chunkSize bytes with the given method, each with its Content-Range; the service
        /// answers a part before the last with 308 (resume incomplete).
        /// </summary>
        public async Task UploadFileAsync(
            string url,
            string filePath,
            long chunkSize,
            string method,
            CancellationToken token)
        {
            try
            {
                await Task.Run(() =>
                {
                    using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        do
                        {
                            token.ThrowIfCancellationRequested();
                            this.UploadChunk(url, method, fileStream, chunkSize, token);
                        }
                        while (fileStream.Position < fileStream.Length);
                    }
                },
                token);
            }
            catch (Exception e)
            {
                token.ThrowIfCancellationRequested();
                ThrowIfHttpTransferException(e);

                throw;
            }
        }

        /// <summary>
        /// An IOException wrapping a WebException or SocketException, or a bare SocketException,
        /// becomes HttpTransferException. A WebException on its own, such as an error status from
        /// GetResponse, returns from here and is rethrown unchanged by the caller.
        /// </summary>
        private void ThrowIfHttpTransferException(Exception exception)
        {
            if (exception is IOException && (
                exception.InnerException is WebException ||
                exception.InnerException is SocketException))
            {
                throw new HttpTransferException(exception.Message, exception);
            }

            if (exception is SocketException)
            {
                throw new HttpTransferException(exception.Message, exception);
            }
        }

        private void DownloadToStream(
            string url,
            Stream fileStream,
            CancellationToken token)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            
            request.Method = "GET";
            request.UserAgent = this.userAgent?.GetAgent();
            request.AllowReadStreamBuffering = false;
            // -1 removes the limit on getting the response, so only ReadWriteTimeout bounds a
            // stalled transfer.
            request.Timeout = -1;
            request.ReadWriteTimeout = (int)this.readWriteTimeout.TotalMilliseconds;

            using (var httpResponse = request.GetResponse())
            {
                token.ThrowIfCancellationRequested();

                using (var responseStream = httpResponse.GetResponseStream())
                {
                    var buffer = new byte[BufferSize];

                    int bytesRead;

                    // Read returns 0 only at the end of the body. Checking the token around each
                    // write stops a cancelled download within one buffer of 4096 bytes.
                    while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        token.ThrowIfCancellationRequested();
                        fileStream.Write(buffer, 0, bytesRead);
                        token.ThrowIfCancellationRequested();
                    }
                }
            }
        }

        private string UploadFromStream(
            string url,
            Stream fileStream,
            CancellationToken token)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);

            request.Method = "POST";
            request.UserAgent = this.userAgent?.GetAgent();
            // With write buffering off, the body goes straight to the network, so ContentLength
            // must be set before GetRequestStream. The file was just opened at position 0, so its
            // whole length is sent.
            request.AllowWriteStreamBuffering = false;
            request.ContentLength = fileStream.Length;
            request.Timeout = -1;
            request.ReadWriteTimeout = (int)this.readWriteTimeout.TotalMilliseconds;

            using (var requestStream = request.GetRequestStream())
            {
                var buffer = new byte[BufferSize];

                int bytesRead;

                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    token.ThrowIfCancellationRequested();
                    requestStream.Write(buffer, 0, bytesRead);
                    token.ThrowIfCancellationRequested();
                }
            }

            // Read only after the request stream is closed. An error status makes GetResponse
            // throw WebException, which the public method's catch handles.
            using (var response = request.GetResponse())
            {
                using (var responseStream = response.GetResponseStream())
                {
                    token.ThrowIfCancellationRequested();

                    using (var streamReader = new StreamReader(responseStream))
                    {
                        return streamReader.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Sends the next part of the file, from its position, of at most chunkSize bytes.
        /// </summary>
        private void UploadChunk(
            string url,
            string method,
            Stream fileStream,
            long chunkSize,
            CancellationToken token)
        {
            // Example: a 10,485,760-byte file with 4,194,304-byte parts gives the ranges
            // 0-4194303, then 4194304-8388607, then 8388608-10485759/10485760, where the last
            // count is the 2,097,152 bytes left.
            long offset = fileStream.Position;
            long count = Math.Min(chunkSize, fileStream.Length - offset);
            var request = (HttpWebRequest)WebRequest.Create(url);

            request.Method = method;
            request.UserAgent = this.userAgent?.GetAgent();
            request.AllowWriteStreamBuffering = false;
            // With redirects not followed, a 3xx answer, including a part's 308, comes back as the
            // response and reaches the status check below.
            request.AllowAutoRedirect = false;
            request.ContentLength = count;
            request.Headers[HttpRequestHeader.ContentRange] = count > 0
                ? $"bytes {offset}-{offset + count - 1}/{fileStream.Length}"
                : $"bytes */{fileStream.Length}";
            request.Timeout = -1;
            request.ReadWriteTimeout = (int)this.readWriteTimeout.TotalMilliseconds;

            using (var requestStream = request.GetRequestStream())
            {
                var buffer = new byte[BufferSize];

                int bytesRead;

                // Reads at most the bytes still owed, so the stream ends at offset + count. The
                // caller's loop and the 308 check below both depend on that position. The loop
                // also stops early if the file ends first.
                while (count > 0 && (bytesRead = fileStream.Read(buffer, 0, (int)Math.Min(buffer.Length, count))) != 0)
                {
                    token.ThrowIfCancellationRequested();
                    requestStream.Write(buffer, 0, bytesRead);
                    count -= bytesRead;
                }
            }

            using (var response = (HttpWebResponse)request.GetResponse())
            {
                // An answer of 400 or above has thrown; a redirect other than a part's 308 is no success either.
                if ((int)response.StatusCode >= 300 && !((int)response.StatusCode == 308 && fileStream.Position < fileStream.Length))
                {
                    // ThrowIfHttpTransferException lets a WebException pass, so the public method
                    // rethrows this one as it is.
                    throw new WebException(response.StatusDescription, WebExceptionStatus.ProtocolError);
                }
            }
        }
    }
}

/*
 * Uploads a stream's contents as the body of an HTTP POST and returns the response body as text.
 * The stream is rewound when it can seek, sent in chunks of up to 4096 bytes, and each chunk
 * raises a progress event carrying the running and total byte counts. The response is read only
 * after the request body has been fully written and closed.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Net;

namespace Synchronizer.Drive
{
    public interface IStreamUploader
    {
        event EventHandler<UploadProgressEventArgs> UploadProgressChanged;
        Task<string> UploadAsync(Stream stream, string url, CancellationToken token);
    }

    public class StreamUploader : IStreamUploader
    {
        private const int ChunkSize = 4096;

        public event EventHandler<UploadProgressEventArgs> UploadProgressChanged;

        public async Task<string> UploadAsync(Stream stream, string url, CancellationToken token)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            if (url == null)
                throw new ArgumentNullException(nameof(url));

            if (stream.CanSeek)
                stream.Seek(0, SeekOrigin.Begin);

            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.Method = "POST";

            // With buffering off, the declared ContentLength must equal the bytes actually
            // written, so the body is streamed rather than held in memory.
            webRequest.AllowWriteStreamBuffering = false;
            webRequest.ContentLength = stream.Length;

            var totalBytesToUpload = stream.Length;

            using (var requestStream = await webRequest.GetRequestStreamAsync())
            {
                // The buffer is capped at the stream length: a 1000-byte stream gets 1000 bytes, a
                // 10000-byte one gets 4096. An empty stream gives a zero-length buffer, the first
                // read returns 0, and no progress event fires.
                var buffer = new byte[(uint)Math.Min(ChunkSize, stream.Length)];
                var readBytes = 0;
                int totalBytesUploaded = 0;

                while ((readBytes = await stream.ReadAsync(buffer, 0, buffer.Length, token)) != 0)
                {
                    totalBytesUploaded += readBytes;
                    await requestStream.WriteAsync(buffer, 0, readBytes, token);

                    // Raised after the chunk is written, so the reported count never exceeds what
                    // was sent.
                    OnUploadProgressChanded(new UploadProgressEventArgs(totalBytesUploaded, totalBytesToUpload));
                }
            }

            using (var response = await webRequest.GetResponseAsync())
            {
                using (var responseStream = response.GetResponseStream())
                {
                    using (var streamReader = new StreamReader(responseStream))
                    {
                        return await streamReader.ReadToEndAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        private void OnUploadProgressChanded(UploadProgressEventArgs e)
        {
            UploadProgressChanged?.Invoke(this, e);
        }
    }
}

using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Net
{
    /// <summary>
    /// Uploads a file to an existing resumable upload session. The file is PUT to the session
    /// URI in chunks that are a multiple of 262&#160;144 bytes, each with a <c>Content-Range</c>
    /// header, and a resumed transfer first asks the session how much it has committed.
    /// </summary>
    public class ResumableUploader
    {
        private const int MaxAttemptsPerChunk = 5;

        /// <summary>
        /// Caps the loop that re-asks the session where it stands. Well above the few
        /// clean exchanges a healthy transfer needs, yet small enough that a session which
        /// never accepts a single byte cannot spin until the timeout.
        /// </summary>
        private const int MaxResumeRoundsPerChunk = 64;

        private readonly HttpClient client;
        private readonly int chunkSize;

        /// <summary>Uploads in chunks of <see cref="ResumableUploadProtocol.DefaultChunkSize"/>.</summary>
        public ResumableUploader(HttpClient client) : this(client, ResumableUploadProtocol.DefaultChunkSize)
        {
        }

        /// <param name="chunkSize">Rounded down to the protocol's required multiple.</param>
        public ResumableUploader(HttpClient client, int chunkSize)
        {
            this.client = client ?? throw new ArgumentNullException(nameof(client));
            // Any request at or below 256 KiB becomes exactly 256 KiB; 1 000 000 becomes 786 432.
            this.chunkSize = ResumableUploadProtocol.AlignChunkSize(chunkSize);
        }

        /// <summary>Sends the file to an existing session, from the start or from where it stopped.</summary>
        /// <param name="resuming">
        /// Asks the session how much it committed <i>before</i> sending anything. Required
        /// whenever this continues a session begun earlier.
        /// </param>
        /// <param name="bytesSent">
        /// Receives the bytes the session has committed.
        /// </param>
        public async Task<ResumableUploadResult> UploadAsync(string sessionUri,
                                                             string filePath,
                                                             bool resuming,
                                                             IProgress<long> bytesSent,
                                                             CancellationToken token)
        {
            if (string.IsNullOrEmpty(sessionUri))
            {
                throw new ArgumentException("An upload session is required.", nameof(sessionUri));
            }

            if (!File.Exists(filePath))
            {
                return ResumableUploadResult.Failed(ResumableUploadOutcome.Rejected, 0, "The file no longer exists.");
            }

            ResumableUploadResult openFailure;
            // The stream stays open for the whole transfer and is disposed on every return path.
            using var file = TryOpen(filePath, out openFailure);
            if (file == null)
            {
                return openFailure;
            }

            long total = file.Length;
            if (total == 0)
            {
                // An empty resumable upload is closed by an empty PUT with "bytes */0", not by chunking.
                return ResumableUploadResult.Failed(ResumableUploadOutcome.Rejected, 0, "The file is empty.");
            }

            long offset = 0;
            if (resuming)
            {
                // The query's Transient outcome is the normal answer, since a 308 carries the
                // committed offset. Anything else, Completed included, ends the upload without
                // sending a byte.
                var query = await QueryCommittedOffsetAsync(sessionUri, total, token).ConfigureAwait(false);
                if (query.Outcome != ResumableUploadOutcome.Transient || query.Error != null)
                {
                    return query;
                }
                // Without this query a resumed session would be sent bytes from zero that it may
                // already hold.
                offset = query.BytesSent;
            }

            bytesSent?.Report(offset);

            var buffer = new byte[chunkSize];
            // The round budget grows with the chunk count, so a healthy transfer of any size fits:
            // a 100 MiB file in 8 MiB chunks has 12 whole chunks, giving 64 + 12 = 76 rounds.
            int rounds = MaxResumeRoundsPerChunk + (int)(total / chunkSize);
            int round = 0;
            while (offset < total)
            {
                await BeforeChunkAsync(token).ConfigureAwait(false);

                // Sending the chunk again cannot reconcile against a session that never advances.
                if (round == rounds)
                {
                    return ResumableUploadResult.Failed(ResumableUploadOutcome.Transient, offset,
                                                        "The upload made too little progress per attempt.");
                }

                // Only the last chunk may be shorter than chunkSize; every earlier one stays
                // aligned because the offsets come from the server's committed count.
                int length = (int)Math.Min(chunkSize, total - offset);
                var result = await SendChunkAsync(sessionUri, file, buffer, offset, length, total, token).ConfigureAwait(false);

                if (result.IsCompleted)
                {
                    bytesSent?.Report(total);
                    return result;
                }

                if (result.Outcome != ResumableUploadOutcome.Transient)
                {
                    return result;
                }

                // A rise in the committed offset is all the progress the protocol can report,
                // so a round that produces none is a miss rather than progress.
                if (result.BytesSent <= offset)
                {
                    if (result.Error != null)
                    {
                        return ResumableUploadResult.Failed(ResumableUploadOutcome.Transient, offset, result.Error);
                    }
                    round++;
                    continue;
                }

                // The next chunk starts at what the server committed, not at offset + length, so a
                // partly accepted chunk is resent from its first missing byte.
                offset = result.BytesSent;
                bytesSent?.Report(offset);
                round++;
            }

            return ResumableUploadResult.Completed(total);
        }

        /// <summary>Runs before each chunk; a subclass may pause the transfer here.</summary>
        protected virtual Task BeforeChunkAsync(CancellationToken token) => Task.CompletedTask;

        /// <summary>
        /// Opens the file for reading. An I/O failure is treated as transient, a denied
        /// access as a rejection.
        /// </summary>
        private static FileStream TryOpen(string filePath, out ResumableUploadResult failure)
        {
            try
            {
                failure = null;
                return File.OpenRead(filePath);
            }
            catch (IOException)
            {
                failure = ResumableUploadResult.Failed(ResumableUploadOutcome.Transient, 0, "The file could not be opened.");
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                failure = ResumableUploadResult.Failed(ResumableUploadOutcome.Rejected, 0, "The file is not accessible.");
                return null;
            }
        }

        /// <summary>
        /// Asks a session how many bytes it has committed, with no content. A probe that
        /// cannot reach the server is transient.
        /// </summary>
        private async Task<ResumableUploadResult> QueryCommittedOffsetAsync(string sessionUri,
                                                                            long total,
                                                                            CancellationToken token)
        {
            using var request = new HttpRequestMessage(HttpMethod.Put, sessionUri)
            {
                Content = new ByteArrayContent(Array.Empty<byte>())
            };
            request.Content.Headers.Add("Content-Range", ResumableUploadProtocol.FormatOffsetQueryRange(total));

            try
            {
                using var response = await client.SendAsync(request, token).ConfigureAwait(false);
                return InterpretResponse(response, total);
            }
            catch (HttpRequestException ex)
            {
                return ResumableUploadResult.Failed(ResumableUploadOutcome.Transient, 0, ex.Message);
            }
            catch (OperationCanceledException ex) when (!token.IsCancellationRequested)
            {
                return ResumableUploadResult.Failed(ResumableUploadOutcome.Transient, 0, ex.Message);
            }
        }

        /// <summary>
        /// Sends one chunk, retrying faults until the attempt budget runs out.
        /// </summary>
        private async Task<ResumableUploadResult> SendChunkAsync(string sessionUri,
                                                                 FileStream file,
                                                                 byte[] buffer,
                                                                 long offset,
                                                                 int length,
                                                                 long total,
                                                                 CancellationToken token)
        {
            int read = 0;
            try
            {
                // Seeking to the committed offset lets a partial commit restart mid-chunk with a
                // fresh read.
                file.Position = offset;

                while (read < length)
                {
                    int count = await file.ReadAsync(buffer, read, length - read, token).ConfigureAwait(false);
                    // A file that shrank since its length was taken ends the read early; the PUT
                    // then carries fewer bytes than the range computed from its original length.
                    if (count == 0)
                    {
                        break;
                    }
                    read += count;
                }
            }
            catch (IOException)
            {
                return ResumableUploadResult.Failed(ResumableUploadOutcome.Transient, offset, "The file could not be read.");
            }

            string lastError = null;
            for (int attempt = 0; attempt < MaxAttemptsPerChunk; attempt++)
            {
                // A new request is built for each attempt because an HttpRequestMessage cannot be
                // sent twice.
                using var request = new HttpRequestMessage(HttpMethod.Put, sessionUri)
                {
                    Content = new ByteArrayContent(buffer, 0, read)
                };
                request.Content.Headers.Add("Content-Range", ResumableUploadProtocol.FormatContentRange(offset, read, total));

                try
                {
                    using var response = await client.SendAsync(request, token).ConfigureAwait(false);

                    // Any final answer, including 308, 404 or 400, is interpreted at once; only
                    // retryable statuses use up attempts.
                    if (!ResumableUploadProtocol.IsRetryable(response.StatusCode))
                    {
                        return InterpretResponse(response, total);
                    }

                    lastError = "HTTP " + (int)response.StatusCode;
                    await WaitBeforeRetryAsync(attempt, GetRetryAfter(response), token).ConfigureAwait(false);
                }
                catch (HttpRequestException ex)
                {
                    lastError = ex.Message;
                    await WaitBeforeRetryAsync(attempt, null, token).ConfigureAwait(false);
                }
                catch (OperationCanceledException ex) when (!token.IsCancellationRequested)
                {
                    lastError = ex.Message;
                    await WaitBeforeRetryAsync(attempt, null, token).ConfigureAwait(false);
                }
            }

            // A chunk that will not send says nothing about the session.
            return ResumableUploadResult.Failed(ResumableUploadOutcome.Transient, offset, lastError);
        }

        /// <summary>
        /// No delay follows the last attempt, since no further send comes after it.
        /// </summary>
        private static Task WaitBeforeRetryAsync(int attempt, TimeSpan? retryAfter, CancellationToken token)
            => attempt == MaxAttemptsPerChunk - 1
                   ? Task.CompletedTask
                   : Task.Delay(ResumableUploadProtocol.GetRetryDelay(attempt, retryAfter), token);

        private static ResumableUploadResult InterpretResponse(HttpResponseMessage response, long total)
        {
            if ((int)response.StatusCode == ResumableUploadProtocol.ResumeIncomplete)
            {
                // A 308 without a Range header means nothing has been committed, and it parses as
                // offset zero.
                string range = response.Headers.TryGetValues("Range", out var values) ? string.Join(",", values) : null;
                return ResumableUploadResult.Failed(ResumableUploadOutcome.Transient,
                                                    ResumableUploadProtocol.ParseCommittedOffset(range), null);
            }

            if (response.IsSuccessStatusCode)
            {
                return ResumableUploadResult.Completed(total);
            }

            if (ResumableUploadProtocol.IsSessionGone(response.StatusCode))
            {
                return ResumableUploadResult.Failed(ResumableUploadOutcome.SessionExpired, 0,
                                                    "HTTP " + (int)response.StatusCode);
            }

            // The server refusing the document itself is permanent; repeating the request cannot
            // make it accept the file. A rare status the policy does not recognize is treated
            // as permanent too, rather than spinning until the timeout.
            return ResumableUploadResult.Failed(ResumableUploadProtocol.IsRetryable(response.StatusCode)
                                                    ? ResumableUploadOutcome.Transient
                                                    : ResumableUploadOutcome.Rejected,
                                                0, "HTTP " + (int)response.StatusCode);
        }

        /// <summary>
        /// Reads the delay the server asked for, if any.
        /// </summary>
        private static TimeSpan? GetRetryAfter(HttpResponseMessage response)
        {
            RetryConditionHeaderValue value = response.Headers.RetryAfter;
            if (value == null)
            {
                return null;
            }

            // An HTTP date in the past gives a negative span, which GetRetryDelay ignores in
            // favour of backoff.
            return value.Delta ?? (value.Date.HasValue ? value.Date.Value - DateTimeOffset.UtcNow : (TimeSpan?)null);
        }
    }
}

using System;
using System.Globalization;
using System.Linq;
using System.Net;
using FaultHandlingBackoff = QuareFen.FaultHandling.Backoff;

namespace QuareFen.Net
{
    /// <summary>
    /// Pure arithmetic and classification for resumable uploads. Kept free of
    /// <c>System.Net.Http</c> so the chunking rules can be verified without a server behind them.
    /// </summary>
    public static class ResumableUploadProtocol
    {
        /// <summary>Every chunk except the final one must be a multiple of 256&#160;KiB.</summary>
        public const int ChunkAlignment = 256 * 1024;

        /// <summary>32 × 256&#160;KiB — large enough that the per-chunk round trip stops dominating.</summary>
        public const int DefaultChunkSize = 32 * ChunkAlignment;

        /// <summary>HTTP 308 — "incomplete, send more", also how the session reports a committed offset.</summary>
        public const int ResumeIncomplete = 308;

        /// <summary>Rounds a chunk size down to the required multiple, with a floor of one unit.</summary>
        public static int AlignChunkSize(int requested)
            => requested <= ChunkAlignment ? ChunkAlignment : requested - (requested % ChunkAlignment);

        /// <summary><c>Content-Range: bytes {start}-{end}/{total}</c> for one chunk.</summary>
        public static string FormatContentRange(long offset, long chunkLength, long totalLength)
            => FormattableString.Invariant($"bytes {offset}-{offset + chunkLength - 1}/{totalLength}");

        /// <summary>
        /// The status query: a PUT of zero bytes at the file's full length, which the session
        /// answers with how much it has committed instead of accepting content.
        /// </summary>
        public static string FormatOffsetQueryRange(long totalLength) => FormattableString.Invariant($"bytes */{totalLength}");

        /// <summary>
        /// The count of committed bytes from a <c>Range</c> header — the next offset to
        /// send from. Zero for a header that is absent or does not parse, which re-sends
        /// from the start rather than assuming progress it cannot confirm.
        /// </summary>
        public static long ParseCommittedOffset(string rangeHeader)
        {
            if (string.IsNullOrWhiteSpace(rangeHeader))
            {
                return 0;
            }

            // The last hyphen is used because the header reads "bytes=0-N" and N is the last
            // committed byte index.
            int separator = rangeHeader.LastIndexOf('-');
            if (separator < 0 || separator == rangeHeader.Length - 1)
            {
                return 0;
            }

            // An inclusive end of N means N + 1 bytes are committed: "bytes=0-524287" gives 524
            // 288.
            return long.TryParse(rangeHeader.Substring(separator + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out long committed)
                       ? committed + 1
                       : 0;
        }

        /// <summary><c>408</c>, <c>429</c> and <c>5xx</c> are the transient statuses.</summary>
        public static bool IsRetryable(HttpStatusCode statusCode)
        {
            int code = (int)statusCode;
            // 408 and 429 are retried together with every 5xx status.
            return statusCode == HttpStatusCode.RequestTimeout || code == 429 || (code >= 500 && code <= 599);
        }

        /// <summary>
        /// 404 and 410 both mean the session URI is gone; it carries its own credentials, so
        /// it cannot be refreshed and the upload is over.
        /// </summary>
        public static bool IsSessionGone(HttpStatusCode statusCode) => statusCode == HttpStatusCode.NotFound || statusCode == HttpStatusCode.Gone;

        /// <param name="attempt">Zero-based attempt being retried.</param>
        /// <param name="retryAfter">
        /// Delay the server asked for, if any. It takes precedence and is returned unchanged
        /// (up to <see cref="MaxRetryDelay"/>).
        /// </param>
        public static TimeSpan GetRetryDelay(int attempt, TimeSpan? retryAfter)
        {
            // A zero or negative Retry-After falls through to computed backoff.
            if (retryAfter.HasValue && retryAfter.Value > TimeSpan.Zero)
            {
                return retryAfter.Value < MaxRetryDelay ? retryAfter.Value : MaxRetryDelay;
            }

            // A negative attempt is treated as the first attempt, so at least one step is always
            // requested.
            int steps = Math.Max(attempt, 0) + 1;

            TimeSpan[] series = FaultHandlingBackoff.AwsDecorrelatedJitterBackoff(FirstRetryDelay, MaxRetryDelay, steps).ToArray();
            // An empty series falls back to the one-second base rather than to zero delay.
            return series.Length > 0 ? series[series.Length - 1] : FirstRetryDelay;
        }

        /// <summary>Ceiling on the backoff delay, so one backed-off chunk cannot stall the transfer.</summary>
        public static readonly TimeSpan MaxRetryDelay = TimeSpan.FromSeconds(30);

        /// <summary>
        /// The delay for attempt <c>n</c> is the last of <c>n + 1</c> backoff steps. This is the base.
        /// </summary>
        private static readonly TimeSpan FirstRetryDelay = TimeSpan.FromSeconds(1);
    }
}

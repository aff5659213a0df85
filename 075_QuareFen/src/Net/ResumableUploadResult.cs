namespace QuareFen.Net
{
    /// <summary>
    /// The verdict for one resumable upload.
    /// </summary>
    public sealed class ResumableUploadResult
    {
        private ResumableUploadResult(ResumableUploadOutcome outcome, long bytesSent, string error)
        {
            Outcome = outcome;
            BytesSent = bytesSent;
            Error = error;
        }

        public ResumableUploadOutcome Outcome { get; }

        /// <summary>
        /// Bytes the session has committed. Meaningful for <see cref="ResumableUploadOutcome.Completed"/>
        /// and <see cref="ResumableUploadOutcome.Transient"/>; zero otherwise.
        /// </summary>
        public long BytesSent { get; }

        /// <summary>Description for logging. Never reaches the user.</summary>
        public string Error { get; }

        public bool IsCompleted => Outcome == ResumableUploadOutcome.Completed;

        public static ResumableUploadResult Completed(long bytesSent) => new ResumableUploadResult(ResumableUploadOutcome.Completed, bytesSent, null);

        /// <summary>
        /// Failed results may carry any outcome, Transient with a committed offset among them; only
        /// IsCompleted marks success.
        /// </summary>
        public static ResumableUploadResult Failed(ResumableUploadOutcome outcome, long bytesSent, string error)
            => new ResumableUploadResult(outcome, bytesSent, error);
    }
}

namespace QuareFen.Net
{
    public enum ResumableUploadOutcome
    {
        /// <summary>Every byte is committed.</summary>
        Completed,

        /// <summary>A failure that a later attempt can resume from the committed offset.</summary>
        Transient,

        /// <summary>The session is gone; the upload has to start over with a new one.</summary>
        SessionExpired,

        /// <summary>The upload cannot succeed as it is; retrying does not help.</summary>
        Rejected
    }
}

namespace OfficeSuite.Calendar.Meetings.Teams.Extensions
{
    /// <summary>
    /// Enum for error code, received while launching join url.
    /// </summary>
    internal enum JoinError
    {
        /// <summary>
        /// Error code to represent JoinUrl Unavailable Error.
        /// </summary>
        JoinUrlUnavailable = 0,

        /// <summary>
        /// Error code to represent Invalid JoinUrl Error.
        /// </summary>
        InvalidJoinUrl,

        /// <summary>
        /// Error code to represent CreateProcess failure.
        /// </summary>
        CreateProcessFailed,

        /// <summary>
        /// Error code to represent an unknown error.
        /// </summary>
        Unknown,
    }
}

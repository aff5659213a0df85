namespace OfficeSuite.Calendar.Meetings.Teams.Extensions
{
    /// <summary>
    /// Enum for error code, can be received while launching Meet Now Join Url.
    /// </summary>
    internal enum MeetNowError
    {
        /// <summary>
        /// Error code to represent MeetNowJoinUrl Unavailable Error.
        /// </summary>
        MeetNowJoinUrlUnavailable = 0,

        /// <summary>
        /// Error code to represent Invalid MeetNowJoinUrl Error.
        /// </summary>
        InvalidMeetNowJoinUrl,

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

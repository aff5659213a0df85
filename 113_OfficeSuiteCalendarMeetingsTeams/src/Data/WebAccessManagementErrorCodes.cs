namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    /// <summary>
    /// Web Access Management error codes for WAM related errors.
    /// </summary>
    internal enum WebAccessManagementErrorCodes
    {
        /// <summary>
        /// Default success code for WAM.
        /// </summary>
        Success = 0,

        /// <summary>
        /// WebAccountId is Null Or Empty
        /// </summary>
        WebAccountIdIsNullOrEmpty = 1,

        /// <summary>
        /// Provider for web account ID is null.
        /// </summary>
        InvalidWebAccountProvider = 2,

        /// <summary>
        /// Web account is invalid.
        /// </summary>
        InvalidWebAccount = 3,

        /// <summary>
        /// Webtoken response is invalid.
        /// </summary>
        InvalidWebTokenResponse = 4,

        /// <summary>
        /// Token is null or empty.
        /// </summary>
        EmptyOrNullToken = 5,

        /// <summary>
        /// Status error in response from authenticator
        /// </summary>
        ResponseStatusError = 6,

        /// <summary>
        /// WAMGetSilentTokenException while acquiring auth token
        /// </summary>
        WAMGetSilentTokenException = 7,
    }
}

/*
 * Named uint status codes for ADAL authentication results, with zero meaning success.
 */
namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    /// <summary>
    /// Backed by uint because the codes from 0xCAA10001 upward exceed int.MaxValue.
    /// </summary>
    public enum AdalStatus : uint
    {
        SUCCESS = 0,
        ERROR_INSUFFICIENT_BUFFER = 122,
        ERROR_ADAL_NEED_CREDENTIAL = 0xCAA10001,
        ERROR_ADAL_SERVER_ERROR_INTERACTION_REQUIRED = 0xCAA2000C,
        ERROR_ADAL_SERVER_ERROR_CODE_UNKNOWN = 0xCAA20064,
        /// <summary>
        /// Shares its value with ERROR_ADAL_NEED_CREDENTIAL, so the two compare equal and either
        /// name may print.
        /// </summary>
        ERROR_ADAL_NEED_UI = 0xCAA10001,
        ERROR_ADAL_HANDLE = 0xCAA1000E,
        ERROR_ADAL_USER_CANCEL = 0xCAAB0002,
        ERROR_ADAL_NO_UI = 0xCAA10029,
        ERROR_ADAL_NO_CREDENTIAL_NEEDED = 0xCAA10036,
    }
}

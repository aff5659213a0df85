using System;
using OfficeSuite.Calendar.Meetings.Teams.Exceptions;

namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    /// <summary>
    /// Exception thrown by OAuthLib when AcquireTokenAsync method returns null.
    /// </summary>
    [Serializable]
    internal class OAuthNullAccessTokenException : OAuthException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OAuthNullAccessTokenException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="status">The http error code.</param>
        public OAuthNullAccessTokenException(string message, uint status) : base(message, (int)status)
        {
        }
    }
}

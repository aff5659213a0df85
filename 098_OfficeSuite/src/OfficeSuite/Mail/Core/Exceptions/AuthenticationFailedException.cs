using System;

namespace OfficeSuite.Mail.Core.Exceptions
{
    /// <summary>
    /// The server refused the user name and password (or the access token).
    /// </summary>
    public class AuthenticationFailedException : Exception
    {
        public AuthenticationFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

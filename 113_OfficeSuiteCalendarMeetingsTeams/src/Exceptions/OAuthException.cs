/*
 * Represents an OAuth failure whose error code is carried in HResult, taken from either a plain
 * integer or an AdalStatus value; ToString gives a one-line summary of the message and code.
 */
using System;
using OfficeSuite.Calendar.Meetings.Teams.Authentication;

namespace OfficeSuite.Calendar.Meetings.Teams.Exceptions
{
    [Serializable]
    public class OAuthException : Exception
    {
        public OAuthException(string message) : base(message)
        {
        }

        public OAuthException(string message, int errorCode) : base (message)
        {
            base.HResult = errorCode;
        }

        public OAuthException(string message, AdalStatus status) : base(message)
        {
            base.HResult = (int)status;
        }

        public OAuthException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public override string ToString()
        {
            // Leaves out the stack trace and the inner exception that the base ToString would
            // include.
            return $"Message:{this.Message},ErrorCode={base.HResult}";
        }
    }
}

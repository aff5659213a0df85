/*
 * Reports an invalid user setting, optionally carrying a numeric error code in HResult or a
 * wrapped inner exception.
 */
using OfficeSuite.Calendar.Meetings.Teams.Interfaces;

namespace OfficeSuite.Calendar.Meetings.Teams.Exceptions
{
    public sealed class InvalidUserSettingException : Exception
    {
        public InvalidUserSettingException(string message) : base(message) { }
        public InvalidUserSettingException(string message, int errorCode) : base(message)
        {
            // Replaces the default HResult that the base Exception assigns.
            base.HResult = errorCode;
        }

        public InvalidUserSettingException(string message, Exception innerException) : base (message, innerException)
        {
        }
    }
}

/*
 * Exception that wraps a MeetNowError code so callers can branch on Error rather than the message.
 */
using System;

namespace OfficeSuite.Calendar.Meetings.Teams.Extensions
{
    internal sealed class MeetNowException : Exception
    {
        public MeetNowError Error { get; }

        public MeetNowException(MeetNowError error)
        {
            Error = error;
        }
    }
}

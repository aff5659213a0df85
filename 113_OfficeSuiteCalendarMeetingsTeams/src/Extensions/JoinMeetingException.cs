/*
 * Exception that wraps a JoinError code so callers can branch on Error rather than the message.
 */
using System;

namespace OfficeSuite.Calendar.Meetings.Teams.Extensions
{
    internal sealed class JoinMeetingException : Exception
    {
        public JoinError Error { get; }

        public JoinMeetingException(JoinError error)
        {
            Error = error;
        }
    }
}

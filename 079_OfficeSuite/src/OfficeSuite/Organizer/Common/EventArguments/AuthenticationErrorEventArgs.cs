/*
 * Carries an authentication failure's message and connection type to event handlers; both are set
 * once by the constructor and are read-only afterwards.
 */
using System;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Common.EventArguments
{
    public class AuthenticationErrorEventArgs : EventArgs
    {
        public AuthenticationErrorEventArgs(string message, ConnectionType connectionType)
        {
            Message = message;
            ConnectionType = connectionType;
        }

        public string Message { get; }
        public ConnectionType ConnectionType { get; }
    }
}

/*
 * Event data for an authentication error: a message plus whether the inbound or outbound
 * connection was involved.
 */
using System;

using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Common.EventArguments
{
    public class AuthenticationErrorEventArgs : EventArgs
    {
        public string Message { get; set; }

        public ConnectionType ConnectionType { get; set; }
    }
}

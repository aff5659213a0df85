/*
 * Event data with settable old and new remote connection status values.
 */
using System;
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Organizer.Core.EventArguments;

public class ConnectionStatusEventArgs : EventArgs
{
    public RemoteConnectionStatus NewStatus { get; set; }
    public RemoteConnectionStatus OldStatus { get; set; }
}

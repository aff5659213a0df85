/*
 * Connection and network states, with Disconnected being the zero default.
 */
namespace OfficeSuite.Organizer.Common;

public enum NetworkStatus
{
    Disconnected,
    Connecting,
    Authenticated,
    HostUnreachable,
    Offline,
    Online,
    Connected,
    NotConnected
}

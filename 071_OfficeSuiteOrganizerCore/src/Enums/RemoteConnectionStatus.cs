/*
 * Enumerates the connection states a remote link can report, starting with None.
 */
namespace OfficeSuite.Organizer.Core.Enums
{
    public enum RemoteConnectionStatus
    {
        None,
        Authenticated,
        Connected,
        Disconnected
    }
}

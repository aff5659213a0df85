/*
 * Connection stages with explicit values; Disconnected, at zero, is the default.
 */
namespace OfficeSuite.Organizer.Core.Sync
{
    public enum NetworkStatus
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2
    }
}

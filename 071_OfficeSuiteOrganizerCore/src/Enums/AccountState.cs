/*
 * Lists the connection and sync phases of an account; None, the first member, is the default
 * value.
 */
namespace OfficeSuite.Organizer.Core.Enums
{
    public enum AccountState
    {
        None,
        Idle,
        SyncingFolders,
        SyncingMessages,
        Disconnected,
        Offline,
        Connecting,
        SyncingEvents,
        SyncingContacts
    }
}

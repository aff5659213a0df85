/*
 * Status bar states; Idle is 0, which is the default.
 */
namespace OfficeSuite.Organizer.Wpf.Enums;

public enum StatusBarStatus
{
    Idle,
    Offline,
    SyncingFolders,
    SyncingMessages,
    SyncingEvents,
    SyncingContacts,
    ServerBusy
}

/*
 * Names the connection, authentication and synchronization states of a contacts account as
 * explicit int values, with zero meaning None.
 */
namespace OfficeSuite.Contacts.Core.Enums;

public enum ContactsOperationState : int
{
    None = 0,
    Idle = 1,
    SyncingFolders = 2,
    SyncingContacts = 3,
    AuthenticationFailed = 4,
    Disconnected = 5,
    Connecting = 6,
    Connected = 7,
    Authenticating = 8,
    Authenticated = 9
}

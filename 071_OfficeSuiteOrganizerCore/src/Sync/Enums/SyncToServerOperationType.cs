/*
 * Kind of change sent to the server: create, update or delete.
 */
namespace OfficeSuite.Organizer.Core.Sync.Enums
{
    public enum SyncToServerOperationType
    {
        Create,
        Update,
        Delete
    }
}

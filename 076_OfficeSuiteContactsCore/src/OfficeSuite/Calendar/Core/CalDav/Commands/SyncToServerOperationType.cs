/*
 * The kinds of change pushed to the server: create, update or delete.
 */
namespace OfficeSuite.Calendar.Core.CalDav.Commands
{
    public enum SyncToServerOperationType
    {
        Create,
        Update,
        Delete,
    }
}

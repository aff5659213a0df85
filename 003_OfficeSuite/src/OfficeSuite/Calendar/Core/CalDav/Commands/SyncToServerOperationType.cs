/*
 * Kind of change sent to the server: create, update or delete.
 */
namespace OfficeSuite.Calendar.Core.CalDav.Commands
{
    public enum SyncToServerOperationType
    {
        Create = 0,
        Update = 1,
        Delete = 2
    }
}

/*
 * Labels a recent entry as added (0) or modified (1).
 */
namespace Synchronizer.Storage.Enumerations
{
    public enum RecentStatus
    {
        Added = 0,
        Modified = 1,
    }
}

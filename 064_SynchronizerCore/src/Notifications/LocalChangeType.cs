/*
 * Kinds of local change; Changed is first and so the default value.
 */
namespace Synchronizer.Core.Notifications
{
    public enum LocalChangeType
    {
        Changed,
        Created,
        Deleted,
        Renamed
    }
}

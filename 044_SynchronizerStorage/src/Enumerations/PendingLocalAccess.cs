/*
 * Kinds of pending local access with explicit values, so None is 4, not 0.
 */
namespace Synchronizer.Storage.Enumerations
{
    public enum PendingLocalAccess
    {
        Read = 0,
        Write = 1,
        Modify = 2,
        IndexNode = 3,
        None = 4,
        FullControl = 5,
    }
}

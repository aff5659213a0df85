/*
 * Distinguishes read-write from read-only access; a transaction's rollback checks for read-only.
 */
namespace QuareFen.LocalStorage
{
    internal enum AccessType
    {
        ReadWrite = 0,
        ReadOnly = 1,
    }
}

/*
 * Coarse success-or-error flag; zero, the default value, means Success.
 */
namespace QuareFen.LocalStorage
{
    internal enum KeyValueServiceResult
    {
        Success = 0,
        Error = 1,
    }
}

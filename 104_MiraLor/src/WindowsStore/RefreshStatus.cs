/*
 * Outcome of a refresh: done, skipped or failed.
 */
namespace MiraLor.WindowsStore
{
    internal enum RefreshStatus
    {
        Reffreshed,
        Skipped,
        Failed
    }
}

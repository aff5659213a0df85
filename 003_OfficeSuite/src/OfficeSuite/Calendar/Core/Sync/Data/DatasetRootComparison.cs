/*
 * Enumerates five outcomes of comparing dataset roots, stored as 0 through 4.
 */
namespace OfficeSuite.Calendar.Core.Sync.Data
{
    public enum DatasetRootComparison
    {
        Rootless = 0,

        RootInFirst = 1,

        RootInSecond = 2,

        RootInBoth = 3,

        RootRescheduling = 4
    }
}

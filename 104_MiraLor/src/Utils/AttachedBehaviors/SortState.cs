/*
 * Sort direction, with None as zero so the default is unsorted.
 */
namespace MiraLor.Utils.AttachedBehaviors
{
    public enum SortState
    {
        None = 0,
        Ascending,
        Descending
    }
}

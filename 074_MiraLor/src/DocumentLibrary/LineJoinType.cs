/*
 * Join styles bevel, miter and round as 0–2; -1 means not set.
 */
namespace DocumentLibrary
{
    public enum LineJoinType
    {
        LJ_NOT_SET = -1,
        LJ_BEVEL = 0,
        LJ_MITER = 1,
        LJ_ROUND = 2
    }
}

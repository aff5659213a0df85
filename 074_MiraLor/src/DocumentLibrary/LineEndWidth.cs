/*
 * Line end widths small, medium and large as 0–2; -1 means not set.
 */
namespace DocumentLibrary
{
    public enum LineEndWidth
    {
        LEW_NOT_SET = -1,
        LEW_SMALL = 0,
        LEW_MEDIUM = 1,
        LEW_LARGE = 2
    }
}

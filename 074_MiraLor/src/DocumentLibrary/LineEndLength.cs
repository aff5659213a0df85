/*
 * Line end lengths small, medium and large as 0–2; -1 means not set.
 */
namespace DocumentLibrary
{
    public enum LineEndLength
    {
        LEL_NOT_SET = -1,
        LEL_SMALL = 0,
        LEL_MEDIUM = 1,
        LEL_LARGE = 2
    }
}

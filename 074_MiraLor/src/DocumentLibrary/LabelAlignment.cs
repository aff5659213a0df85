/*
 * Label alignment centre, left or right (0–2), with range-bound aliases.
 */
namespace DocumentLibrary
{
    public enum LabelAlignment
    {
        ctr = 0,
        l = 1,
        r = 2,
        MIN_VALUE = 0,
        MAX_VALUE = 2,
    }
}

/*
 * Compound line styles 0–4 with -1 unset; LS_COUNT, 5, counts the real styles.
 */
namespace DocumentLibrary
{
    public enum LineStyle
    {
        LS_NOT_SET = -1,
        LS_SINGLE = 0,
        LS_DOUBLE = 1,
        LS_THICK_THIN = 2,
        LS_THIN_THICK = 3,
        LS_TRIPLE = 4,
        LS_COUNT = 5
    }
}

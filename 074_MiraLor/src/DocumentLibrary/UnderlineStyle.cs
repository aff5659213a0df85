/*
 * Underline styles run from US_none 0 to US_wavyDbl 17, with -1 for not set. From US_dotted to
 * US_wavy, each pattern is followed by its heavy form, e.g. US_dash 7 and US_dashHeavy 8.
 */
namespace DocumentLibrary
{
    public enum UnderlineStyle
    {
        US_NOT_SET = -1,
        US_none = 0,
        US_words = 1,
        US_sng = 2,
        US_dbl = 3,
        US_heavy = 4,
        US_dotted = 5,
        US_dottedHeavy = 6,
        US_dash = 7,
        US_dashHeavy = 8,
        US_dashLong = 9,
        US_dashLongHeavy = 10,
        US_dotDash = 11,
        US_dotDashHeavy = 12,
        US_dotDotDash = 13,
        US_dotDotDashHeavy = 14,
        US_wavy = 15,
        US_wavyHeavy = 16,
        US_wavyDbl = 17
    }
}

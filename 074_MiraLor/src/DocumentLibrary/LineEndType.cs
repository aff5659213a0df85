/*
 * Line end shapes 0–5, from none through arrow, with -1 for not set.
 */
namespace DocumentLibrary
{
    public enum LineEndType
    {
        LE_NOT_SET = -1,
        LE_NONE = 0,
        LE_TRIANGLE = 1,
        LE_STEALTH = 2,
        LE_DIAMOND = 3,
        LE_OVAL = 4,
        LE_ARROW = 5
    }
}

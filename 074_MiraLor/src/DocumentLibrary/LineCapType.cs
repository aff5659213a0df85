/*
 * Line cap shapes 0–2, with -1 meaning the cap is not set.
 */
namespace DocumentLibrary
{
    public enum LineCapType
    {
        CAP_NOT_SET = -1,
        CAP_ROUND = 0,
        CAP_SQUARE = 1,
        CAP_FLAT = 2
    }
}

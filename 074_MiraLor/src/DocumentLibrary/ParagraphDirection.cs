/*
 * Paragraph direction left-to-right 0 or right-to-left 1, with -1 as invalid.
 */
namespace DocumentLibrary
{
    public enum ParagraphDirection
    {
        INVALID = -1,
        LTR,
        RTL
    }
}

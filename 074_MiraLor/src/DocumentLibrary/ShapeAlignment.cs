/*
 * Six alignments, three horizontal then three vertical, numbered 0–5.
 */
namespace DocumentLibrary
{
    public enum ShapeAlignment
    {
        ALIGN_LEFT = 0,
        ALIGN_CENTER,
        ALIGN_RIGHT,
        ALIGN_TOP,
        ALIGN_MIDDLE,
        ALIGN_BOTTOM,
    }
}

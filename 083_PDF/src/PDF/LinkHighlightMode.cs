/*
 * Lists four highlight styles for links, with fixed numeric values zero to three.
 */
namespace PDF
{
    public enum LinkHighlightMode
    {
        None = 0,
        Invert = 1,
        Outline = 2,
        Push = 3,
    }
}

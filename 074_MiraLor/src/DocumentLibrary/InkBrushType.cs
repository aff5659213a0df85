/*
 * Three ink brush kinds: pen 0, highlighter 1, calligraphic pen 2.
 */
namespace DocumentLibrary
{
    public enum InkBrushType
    {
        Pen,
        Highlighter,
        CalligraphicPen
    }
}

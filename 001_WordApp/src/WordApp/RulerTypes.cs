/*
 * Enumerations for ruler state: text direction, which border, scale direction, where marks sit,
 * and which indent or margin thumb an operation targets.
 */
namespace WordApp
{
    public enum TextDirection
    {
        Down,
        Up
    }

    public enum RulerBorder
    {
        NONE,
        Left,
        Right,
        Top,
        Bottom
    }

    public enum ScaleDirection
    {
        LeftToRight,
        TopToBottom,
        RightToLeft,
        BottomToTop
    }

    public enum MarksLocation
    {
        Up,
        Down,
        Center
    }

    public enum ThumbItem
    {
        FirstLineIndentThumb,
        LeftIndentThumb,
        RightIndentThumb,
        HangingIndentThumb,
        StartMargin,
        EndMargin,
    }
}

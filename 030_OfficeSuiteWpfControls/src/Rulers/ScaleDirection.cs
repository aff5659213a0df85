/*
 * Lists four scale directions with explicit values zero to three.
 */
namespace OfficeSuite.Wpf.Controls.Rulers
{
    public enum ScaleDirection
    {
        LeftToRight = 0,

        TopToBottom = 1,

        RightToLeft = 2,

        BottomToTop = 3
    }
}

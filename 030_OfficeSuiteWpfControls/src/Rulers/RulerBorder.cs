/*
 * Lists ruler borders Left, Right, Top and Bottom; NONE, first, is the default.
 */
namespace OfficeSuite.Wpf.Controls.Rulers
{
    public enum RulerBorder
    {
        NONE,
        Left,
        Right,
        Top,
        Bottom
    }
}

/*
 * Lists two text directions: Down as zero, Up as one.
 */
namespace OfficeSuite.Wpf.Controls.Rulers
{
    public enum TextDirection
    {
        Down = 0,
        Up = 1,
    }
}

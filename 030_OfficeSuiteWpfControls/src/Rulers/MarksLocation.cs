/*
 * Lists three mark positions, Up, Down and Center, numbered zero to two.
 */
namespace OfficeSuite.Wpf.Controls.Rulers
{
    public enum MarksLocation
    {
        Up = 0,
        Down = 1,
        Center = 2,
    }
}

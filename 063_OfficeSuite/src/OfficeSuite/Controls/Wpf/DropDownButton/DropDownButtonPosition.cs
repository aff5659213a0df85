/*
 * Four sides where a drop-down button can be placed.
 */
namespace OfficeSuite.Controls.Wpf.DropDownButton
{
    public enum DropDownButtonPosition
    {
        Right,
        Bottom,
        Left,
        Top
    }
}

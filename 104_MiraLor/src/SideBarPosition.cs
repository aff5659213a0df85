/*
 * Places the sidebar on the left (0) or the right (1).
 */
namespace MiraLor
{
    public enum SideBarPosition
    {
        Left = 0,

        Right = 1
    }
}

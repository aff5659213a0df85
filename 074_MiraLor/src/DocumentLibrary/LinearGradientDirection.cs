/*
 * Directions valued in steps of 45 from 0 to 315: RIGHT 0, BOTTOM 90, LEFT 180, TOP 270.
 */
namespace DocumentLibrary
{
    public enum LinearGradientDirection
    {
        BOTTOM = 90,
        BOTTOM_LEFT = 315,
        BOTTOM_RIGHT = 225,
        LEFT = 180,
        RIGHT = 0,
        TOP = 270,
        TOP_LEFT = 45,
        TOP_RIGHT = 135
    }
}

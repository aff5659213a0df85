/*
 * Five gradient origin points, centre then four corners, numbered 0 to 4.
 */
namespace DocumentLibrary
{
    public enum GradientDirection
    {
        CENTER,
        TOP_LEFT,
        TOP_RIGHT,
        BOTTOM_LEFT,
        BOTTOM_RIGHT,
    }
}

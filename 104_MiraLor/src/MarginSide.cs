/*
 * Names the four page margin sides: left, top, right and bottom.
 */
namespace MiraLor
{
    public enum MarginSide
    {
        Left,
        Top,
        Right,
        Bottom
    }
}

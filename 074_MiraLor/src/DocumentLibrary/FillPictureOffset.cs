/*
 * Four sides for a picture fill offset, valued 0–3 by declaration order.
 */
namespace DocumentLibrary
{
    public enum FillPictureOffset
    {
        LEFT,
        RIGHT,
        TOP,
        BOTTOM
    }
}

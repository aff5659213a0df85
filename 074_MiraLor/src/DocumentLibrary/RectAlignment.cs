/*
 * Nine alignment points listed alphabetically and valued 0–8, so the numbers carry no spatial
 * order.
 */
namespace DocumentLibrary
{
    public enum RectAlignment
    {
        ALIGN_BOTTOM,
        ALIGN_BOTTOM_LEFT,
        ALIGN_BOTTOM_RIGHT,
        ALIGN_CENTER,
        ALIGN_LEFT,
        ALIGN_RIGHT,
        ALIGN_TOP,
        ALIGN_TOP_LEFT,
        ALIGN_TOP_RIGHT
    }
}

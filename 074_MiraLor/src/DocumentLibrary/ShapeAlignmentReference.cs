/*
 * Align relative to the selected objects (0) or to an anchor (1).
 */
namespace DocumentLibrary
{
    public enum ShapeAlignmentReference
    {
        ALIGN_SELECTED_OBJECTS = 0,
        ALIGN_TO_ANCHOR
    }
}
